/*
 * Registers the XBeach-G user interface with the host shell. Property adapters, views and
 * project-tree presenters are returned lazily, one per yield, and the shell matches each to its
 * data type. On activation, undo/redo is switched off before base activation runs. Views need the
 * plugin's Gui, read when they are created or clicked. The profile view's import button sends its
 * profile definition to the shell's import command, wrapped in a new data item. Copy, cut and
 * paste are allowed for every project item.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using ObraZo.Controls;
using ObraZo.Shell.Core;
using ObraZo.Shell.Core.Workflow.DataItems;
using ObraZo.Shell.Gui;
using DalreNix.Plugins.XBeach.Common.Gui.PropertyClasses;
using DalreNix.Plugins.XBeach.Common.Gui.Wrappers;
using DalreNix.Plugins.XBeach.Gravel.Gui.Forms;
using DalreNix.Plugins.XBeach.Gravel.Gui.NodePresenters;
using DalreNix.Plugins.XBeach.Gravel.Gui.PropertyClasses;
using DalreNix.Plugins.XBeach.Gravel.IO.Export;
using DalreNix.Plugins.XBeach.Gravel.Models;
using Mono.Addins;

namespace DalreNix.Plugins.XBeach.Gravel.Gui
{
    [Extension(typeof(IPlugin))]
    public class XBeachGravelGuiPlugin : GuiPlugin
    {
        #region Overrides

        public override string Name { get { return "XBeach-G (GUI)"; } }

        public override string DisplayName { get { return "XBeach-G (GUI)"; }}

        public override string Description { get { return "Provides the XBeach-G model user interface components"; }}

        public override string Version { get { return "1.2.0.0"; } }

        public override ResourceManager Resources
        {
            // No resource manager is provided, and assigned values are discarded.
            get { return null;}
            set { }
        }

        public override void Activate()
        {
            // Skipped when no Gui is attached, so activation also works without a user interface.
            if (Gui != null) Gui.UndoRedoManager.Enabled = false;
            
            base.Activate();
        }

        /// <summary>
        /// Each entry maps a data type to the property class shown for it; ParametersInput gets its
        /// own adapter, which edits the owning model's parameters.
        /// </summary>
        public override IEnumerable<PropertyInfo> GetPropertyInfos()
        {
            yield return new PropertyInfo<XBeachGravel1DModel, XBeachGravel1DModelProperties>();
            yield return new PropertyInfo<ProfileDefinition, XBeachGravelProfileDefinitionProperties>();
            yield return new PropertyInfo<XBeach1DModelWaveInputListWrapper, WaveInputListProperties>();
            yield return new PropertyInfo<ParametersInput, ParametersInputProperties>();
        }

        public override IEnumerable<ViewInfo> GetViewInfoObjects()
        {
            yield return new ViewInfo<ProfileDefinition, ProfileDefinitionView>
            {
                Description = XBeachGravelItemsHelper.ProfileDefinitionName,
                GetViewName = (v, o) => XBeachGravelItemsHelper.ProfileDefinitionName,
                AfterCreate = (v, o) =>
                {
                    v.Image = XBeachGravelItemsHelper.ProfileDefinitionImage;
                    // The handler reads the sender rather than the captured view, and does nothing
                    // when the sender is not a profile view or holds no data.
                    v.ImportClicked += (sender, e) =>
                    {
                        var view = sender as ProfileDefinitionView;
                        if (view == null || view.Data == null) return;

                        // The profile is wrapped in a new DataItem, so the import targets that
                        // wrapper rather than an item already in the project.
                        Gui.CommandHandler.ImportToDataItem(new DataItem() { Value = view.Data });
                    };
                }
            };
            yield return new ViewInfo<ParametersInput, ParameterInputView>
            {
                Description = XBeachGravelItemsHelper.ParametersName,
                GetViewName = (v, o) => XBeachGravelItemsHelper.ParametersName,
                Image = XBeachGravelItemsHelper.ParametersImage
            };
            yield return new ViewInfo<XBeachGravel1DModelExporter, XBeachGravel1DModelExporterDialog>
            {
                Description = "XBeach-G 1D model setup export dialog",
                AfterCreate = (v, o) => v.Gui = Gui,
            };
        }

        /// <summary>
        /// One presenter each for the model, its profile definition and its parameters input.
        /// </summary>
        public override IEnumerable<ITreeNodePresenter> GetProjectTreeViewNodePresenters()
        {
            yield return new XBeachGeavel1DModelNodePresenter(this);
            yield return new XBeachGravel1DProfileDefinitionNodePresenter(this);
            yield return new XBeachGravel1DParametersInputNodePresenter(this);
        }

        public override bool CanCopy(IProjectItem item)
        {
            // Returns true for any item, including a null one, without checking its type.
            return true;
        }

        public override bool CanCut(IProjectItem item)
        {
            return true;
        }

        public override bool CanPaste(IProjectItem item, IProjectItem container)
        {
            // Pasting is allowed into any container, whatever the item or container is.
            return true;
        }

        #endregion
    }
}
