/*
 * Wraps a CombinedTransect so that its children can be exposed and restored as two lists of
 * wrapper objects: one for EditedTransect children and one for all other Transect children. Each
 * list getter builds fresh wrappers from Children and keeps that list in a field. Items added to a
 * kept list reach Children only when the CombinedTransect property is next read, while the setters
 * add straight to Children.
 */
using System.Collections.Generic;
using System.Linq;

namespace DalreNix.Plugins.MorphAn.Domain.Serializable
{
	public class CombinedTransectXmlSerializable : TransectXmlSerializable
	{
		private readonly CombinedTransect combinedTransect;
		/// <summary>
		/// Lists last handed out by the getters; AddReadChildren moves their items into Children
		/// and resets the fields to null.
		/// </summary>
		private List<TransectXmlSerializable> transects;
		private List<EditedTransectXmlSerializable> editedTransects;

		public CombinedTransectXmlSerializable(): this(new CombinedTransect(new TransectLocation(), Enumerable.Empty<ITransect>())) {}

		public CombinedTransectXmlSerializable(CombinedTransect combinedTransect): base(combinedTransect)
		{
			this.combinedTransect = combinedTransect ?? new CombinedTransect(new TransectLocation(), Enumerable.Empty<ITransect>());
		}

		/// <summary>
		/// Reading this property first merges any items added to the kept lists, so callers see the
		/// full set of children.
		/// </summary>
		public CombinedTransect CombinedTransect { get { AddReadChildren(); return combinedTransect;} }

		private void AddReadChildren()
		{
			if (transects != null)
			{
				// The Contains filter skips any item that Children already holds, so rereading a
				// list that still holds the getter's own wrappers adds nothing twice.
				combinedTransect.Children.AddRange(transects.Select(t => t.Transect).Where(t => !combinedTransect.Children.Contains(t)).ToList());
				transects = null;
			}
			if (editedTransects != null)
			{
				combinedTransect.Children.AddRange(editedTransects.Select(t => t.EditedTransect).Where(t => !combinedTransect.Children.Contains(t)).ToList());
				editedTransects = null;
			}
		}

		public List<TransectXmlSerializable> Transects
		{
			// EditedTransect children are removed before filtering to Transect, so each child
			// appears in only one of the two lists.
			get { return transects = combinedTransect.Children.Except(combinedTransect.Children.OfType<EditedTransect>()).OfType<Transect>().Select(t => new TransectXmlSerializable(t)).ToList(); }
			set
			{
				if (value != null)
				{
					combinedTransect.Children.AddRange(value.Select(t => t.Transect));
				}
			}
		}

		public List<EditedTransectXmlSerializable> EditedTransects
		{ 
			get { return editedTransects = combinedTransect.Children.OfType<EditedTransect>().Select(t => new EditedTransectXmlSerializable(t)).ToList(); }
			set
			{
				if (value != null)
				{
					combinedTransect.Children.AddRange(value.Select(t => t.EditedTransect));
				}
			}
		}
		
	}
}
