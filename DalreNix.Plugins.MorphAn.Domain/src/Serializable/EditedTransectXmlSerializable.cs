using System;

namespace DalreNix.Plugins.MorphAn.Domain.Serializable
{
    /// <summary>
    /// A xml serializable class for a <see cref="EditedTransect"/>
    /// </summary>
    public class EditedTransectXmlSerializable: TransectXmlSerializable
    {
        /// <summary>
        /// Same object as the base wrapper's transect, so edits through either wrapper change both.
        /// </summary>
        private readonly EditedTransect editedTransect;
        
        // Constructor for Xml serialization/deserialization
        public EditedTransectXmlSerializable ()
            : this (new EditedTransect()) {}

        public EditedTransectXmlSerializable(EditedTransect editedTransect) : base(editedTransect)
        {
            // The base class also replaces a null argument with its own new instance, which is a
            // different object from this field.
            this.editedTransect = editedTransect ?? new EditedTransect();
        }

        /// <summary>
        /// The edited transect
        /// </summary>
        public EditedTransect EditedTransect
        {
            get { return editedTransect;}
        }

        /// <summary>
        /// The date of the of the edit
        /// </summary>
        public DateTime ActionDate
        {
            get { return editedTransect.ActionDate; }
            set { editedTransect.ActionDate = value;  }
        }

        /// <summary>
        /// The type of the edit
        /// </summary>
        public string ActionType
        {
            get { return editedTransect.ActionType; }
            set { editedTransect.ActionType = value; }
        }
    }
}
