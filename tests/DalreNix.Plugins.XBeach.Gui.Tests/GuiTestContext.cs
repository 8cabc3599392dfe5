/*
 * Serves as a headless host for the XBeach GUI tests. One object stands in for the GUI, command
 * handler, view list, main window, undo manager and copy-paste handler, so every call the plugins
 * make comes back to it. The constructor runs an application with both application plugins and
 * both GUI plugins, and puts one gravel model in the project. Tests then open views with OpenView
 * and read Calls and ImportedDataItem to see what was asked for; Dispose closes each open view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DalreNix.Plugins.XBeach.Common;
using DalreNix.Plugins.XBeach.Common.Gui;
using DalreNix.Plugins.XBeach.Common.Tests;
using DalreNix.Plugins.XBeach.Gravel;
using DalreNix.Plugins.XBeach.Gravel.Gui;
using DalreNix.Plugins.XBeach.Gravel.Models;
using ObraZo.Controls;
using ObraZo.Shell.Core;
using ObraZo.Shell.Core.Workflow.DataItems;
using ObraZo.Shell.Gui;

namespace DalreNix.Plugins.XBeach.Gui.Tests
{
    /// <summary>
    /// The four plugins joined as the host joins them, with a gravel model in the project, and a
    /// user interface that records what the plugins ask of it. Views are opened through the GUI
    /// plugins' ViewInfos and closed as the host closes them.
    /// </summary>
    internal sealed class GuiTestContext : IGui, IGuiCommandHandler, IViewList, IMainWindow, IUndoRedoManager, ICopyPasteHandler, IDisposable
    {
        private readonly List<IView> views = new List<IView>();

        public GuiTestContext()
        {
            CommonGuiPlugin = new XBeachCommonGuiPlugin();
            GravelGuiPlugin = new XBeachGravelGuiPlugin();
            // The GUI plugins are created first, so the instances inside the application are the
            // same ones exposed by CommonGuiPlugin and GravelGuiPlugin, and both are pointed at
            // this context before Run.
            var application = new ObraZo.Shell.Core.Application(new IPlugin[] { new XBeachCommonApplicationPlugin(), new XBeachGravelApplicationPlugin(), CommonGuiPlugin, GravelGuiPlugin });
            Application = application;
            CommonGuiPlugin.Gui = this;
            GravelGuiPlugin.Gui = this;
            application.Run();
            // Single throws unless the gravel application plugin appears once and offers exactly
            // one model info. The created model is cast to XBeachGravel1DModel and added to the
            // project's root folder.
            Model = (XBeachGravel1DModel)application.Plugins.OfType<XBeachGravelApplicationPlugin>().Single().GetModelInfos().Single().CreateModel();
            application.Project.RootFolder.Add(Model);
            Calls = new List<string>();
        }

        public XBeachCommonGuiPlugin CommonGuiPlugin { get; private set; }

        public XBeachGravelGuiPlugin GravelGuiPlugin { get; private set; }

        public XBeachGravel1DModel Model { get; private set; }

        /// <summary>
        /// The command handler calls that the plugins made, by name.
        /// </summary>
        public List<string> Calls { get; private set; }

        public DataItem ImportedDataItem { get; private set; }

        public IApplication Application { get; private set; }

        public IGuiCommandHandler CommandHandler { get { return this; } }

        public ICopyPasteHandler CopyPasteHandler { get { return this; } }

        public IViewList DocumentViews { get { return this; } }

        public IMainWindow MainWindow { get { return this; } }

        public IUndoRedoManager UndoRedoManager { get { return this; } }

        public object Selection { get; set; }

        public IProjectItem SelectedProjectItem { get { return Selection as IProjectItem; } }

        public IView ActiveView { get; set; }

        public IEnumerable<IView> AllViews { get { return views; } }

        public IProjectExplorer ProjectExplorer { get { return null; } }

        public bool Enabled { get; set; }

        /// <summary>
        /// Puts the model's output from a small xboutput.nc in place, as an output import does.
        /// </summary>
        public void ImportOutput(TemporaryDirectory directory)
        {
            // The working directory is set before the import, so the model already points at the
            // folder the output file is written into.
            Model.ExplicitWorkingDirectory = directory.Path;
            new XBeach.Common.IO.Import.XBeach1DModelBaseOutputImporter().ImportItem(XBeachOutputFile.Write(directory.Path), Model);
        }

        public TView OpenView<TView>(object data) where TView : IView
        {
            // Common ViewInfos come before gravel ones. First takes the earliest one whose
            // DataType accepts the data and whose ViewType is exactly TView, so a view type that
            // only derives from TView is never picked. First throws when none matches.
            var viewInfo = CommonGuiPlugin.GetViewInfoObjects().Concat(GravelGuiPlugin.GetViewInfoObjects())
                                          .First(vi => vi.DataType.IsInstanceOfType(data) && vi.ViewType == typeof(TView));
            var view = viewInfo.CreateView(data);
            // The view is listed and made active before the plugins are told, so OnViewAdded can
            // already find it in AllViews and as ActiveView.
            views.Add(view);
            ActiveView = view;
            CommonGuiPlugin.OnViewAdded(view);
            GravelGuiPlugin.OnViewAdded(view);
            return (TView)view;
        }

        public void CloseView(IView view)
        {
            views.Remove(view);
            CommonGuiPlugin.OnViewRemoved(view);
            GravelGuiPlugin.OnViewRemoved(view);
            view.Dispose();
        }

        public static T Find<T>(Control control) where T : Control
        {
            // Searches depth-first in each Controls collection's order. A child of type T is
            // returned as it is; otherwise its own children are searched before its next sibling.
            // The control passed in is never tested itself, and the result is null when nothing
            // matches.
            return control.Controls.Cast<Control>().Select(c => c as T ?? Find<T>(c)).FirstOrDefault(c => c != null);
        }

        public void Dispose()
        {
            // ToArray copies the list because CloseView removes from it while the loop runs.
            foreach (var view in views.ToArray())
            {
                CloseView(view);
            }
        }

        /// <summary>
        /// Each command handler member below only appends its own name to Calls, so a test can
        /// check which commands were asked for and in what order.
        /// </summary>
        public void OpenViewForSelection() { Calls.Add("OpenViewForSelection"); }

        public void ShowProperties() { Calls.Add("ShowProperties"); }

        public void RunSelectedModel() { Calls.Add("RunSelectedModel"); }

        public void ClearModelOutput() { Calls.Add("ClearModelOutput"); }

        public void DeleteCurrentProjectItem() { Calls.Add("DeleteCurrentProjectItem"); }

        public void ImportToGuiSelection() { Calls.Add("ImportToGuiSelection"); }

        public void ImportToDataItem(DataItem dataItem)
        {
            Calls.Add("ImportToDataItem");
            ImportedDataItem = dataItem;
        }

        public void ExportSelectedItem() { Calls.Add("ExportSelectedItem"); }

        public void ValidateItems() { Calls.Add("ValidateItems"); }

        public void Copy(IProjectItem item) { Calls.Add("Copy"); }

        public void Cut(IProjectItem item) { Calls.Add("Cut"); }
    }
}
