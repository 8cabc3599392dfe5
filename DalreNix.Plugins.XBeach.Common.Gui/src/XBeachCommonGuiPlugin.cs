using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ObraZo.Controls;
using ObraZo.Shell.Core;
using ObraZo.Shell.Core.Workflow.DataItems;
using ObraZo.Shell.Gui;
using ObraZo.Shell.Gui.Forms;
using ObraZo.Units;
using ObraZo.Utils;

using DalreNix.Plugins.XBeach.Common.Gui.Forms;
using DalreNix.Plugins.XBeach.Common.Gui.NodePresenters;
using DalreNix.Plugins.XBeach.Common.Gui.PropertyClasses;
using DalreNix.Plugins.XBeach.Common.Gui.Wrappers;
using DalreNix.Plugins.XBeach.Common.Models;
using Mono.Addins;

using PropertyInfo = ObraZo.Shell.Gui.PropertyInfo;

namespace DalreNix.Plugins.XBeach.Common.Gui
{
    [Extension(typeof(IPlugin))]
    public class XBeachCommonGuiPlugin : GuiPlugin
    {
        private bool syncingViews;

        public override string Name
        {
            get { return "XBeach Common (UI)"; }
        }

        public override string DisplayName
        {
            get { return "XBeach Common (UI)"; }
        }

        public override string Description
        {
            get { return "Provides XBeach UI functionalities common to multiple other plugins"; }
        }

        public override string Version
        {
            get { return "1.2.0.0"; }
        }

        public override IEnumerable<ITreeNodePresenter> GetProjectTreeViewNodePresenters()
        {
            yield return new CrossShoreOutputNodePresenter(this);
            yield return new TimeSeriesOutputNodePresenter(this);
            yield return new PointOutputNodePresenter(this);
            yield return new WaveInputListNodePresenter(this);
            yield return new TideBoundaryConditionNodePresenter(this);
            yield return new RunupOutputNodePresenter(this);
        }

        public override IEnumerable<PropertyInfo> GetPropertyInfos()
        {
            yield return new PropertyInfo<XBeachTideBoundaryCondition, XBeachTideBoundaryConditionProperties>();
            yield return new PropertyInfo<XBeach1DModelCrossShoreOutputWrapper, CrossShoreOutputProperties>();
            yield return new PropertyInfo<XBeach1DModelTimSeriesOutputWrapper, TimeSeriesOutputProperties>();
            yield return new PropertyInfo<XBeach1DModelPointOutputWrapper, PointOutputProperties>();
            yield return new PropertyInfo<XBeach1DModelRunupOutputWrapper, RunupOutputProperties>();
        }

        public override IEnumerable<ViewInfo> GetViewInfoObjects()
        {
            yield return new ViewInfo<XBeachTideBoundaryCondition, TideInputView>
                             {
                                 Description = XBeachCommonItemsHelper.TideName,
                                 GetViewName = (v, o) => XBeachCommonItemsHelper.TideName,
                                 AfterCreate = (v, o) =>
                                 {
                                     v.Image = XBeachCommonItemsHelper.TideImage;
                                     v.ImportClicked += (sender, e) =>
                                     {
                                         var tideView = sender as TideInputView;
                                         // The event sender is checked rather than v, so imports
                                         // run only from a tide view that still has data.
                                         if (tideView == null || tideView.Data == null)
                                         {
                                             return;
                                         }
                                         // The tide condition is wrapped in a new DataItem so the
                                         // standard import command can target it.
                                         Gui.CommandHandler.ImportToDataItem(new DataItem { Value = tideView.Data });
                                     };
                                 }
                             };
            yield return new ViewInfo<XBeach1DModelCrossShoreOutputWrapper, XBeach1DModelBase, CrossShoreOutputView>
                             {
                                 Image = XBeachCommonItemsHelper.CrossShoreOutputImage,
                                 Description = XBeachCommonItemsHelper.CrossShoreOutputName,
                                 GetViewName = (v, o) => string.Format("{0}:{1}", Gui.Application.Project.RootFolder.GetAllItemsRecursive().OfType<XBeach1DModelBase>().First(macm => macm.Equals(o)).Name, XBeachCommonItemsHelper.CrossShoreOutputName),
                                 GetViewData = (o) => o.Model
                             };
            yield return new ViewInfo<XBeach1DModelTimSeriesOutputWrapper, XBeach1DModelBase, TimeSeriesOutputView>
                             {
                                 Image = XBeachCommonItemsHelper.TimeSeriesOutputImage,
                                 Description = XBeachCommonItemsHelper.TimeSeriesOutputName,
                                 GetViewName = (v, o) => string.Format("{0}:{1}", Gui.Application.Project.RootFolder.GetAllItemsRecursive().OfType<XBeach1DModelBase>().First(macm => macm.Equals(o)).Name, XBeachCommonItemsHelper.TimeSeriesOutputName),
                                 GetViewData = (o) => o.Model
                             };
            yield return new ViewInfo<XBeach1DModelPointOutputWrapper, XBeach1DModelBase, PointOutputView>
                             {
                                 Image = XBeachCommonItemsHelper.PointOutputImage,
                                 Description = XBeachCommonItemsHelper.PointOutputName,
                                 GetViewName = (v, o) => string.Format("{0}:{1}", Gui.Application.Project.RootFolder.GetAllItemsRecursive().OfType<XBeach1DModelBase>().First(macm => macm.Equals(o)).Name, XBeachCommonItemsHelper.PointOutputName),
                                 GetViewData = (o) => o.Model
                             };
            yield return new ViewInfo<XBeach1DModelWaveInputListWrapper, XBeach1DModelBase, WavesInputView>
                            {
                                Image = XBeachCommonItemsHelper.WavesInputImage,
                                Description = XBeachCommonItemsHelper.WavesInputName,
                                GetViewName = (v, o) => string.Format("{0}:{1}", Gui.Application.Project.RootFolder.GetAllItemsRecursive().OfType<XBeach1DModelBase>().First(macm => macm.Equals(o)).Name, XBeachCommonItemsHelper.WavesInputName),
                                GetViewData = (o) => o.Model
                            };
            yield return new ViewInfo<XBeach1DModelRunupOutputWrapper, XBeach1DModelBase, RunupOutputView>
                             {
                                 Image = XBeachCommonItemsHelper.RunupOutputImage,
                                 Description = XBeachCommonItemsHelper.RunupOutputName,
                                 GetViewName = (v, o) => string.Format("{0}:{1}", Gui.Application.Project.RootFolder.GetAllItemsRecursive().OfType<XBeach1DModelBase>().First(macm => macm.Equals(o)).Name, XBeachCommonItemsHelper.RunupOutputName),
                                 AfterCreate = (v,o) =>
                                 {
                                    // Changing the R2% setting changes what must be validated, so
                                    // the main window revalidates. This is skipped when no GUI is
                                    // attached.
                                    v.CalculateR2PercentChanged += (sender, e) =>
                                    {
                                        if (Gui != null)
                                        {
                                            Gui.MainWindow.ValidateItems();
                                        }
                                    };
                                 },
                                 GetViewData = (o) => o.Model
                             };
            }

#if WPF_RIBBON
        public override IRibbonCommandHandler RibbonCommandHandler
        {
            // Each access returns a new handler instance.
            get { return new RibbonCommandHandler(); }
        }
#endif

        /// <summary>
        /// When a cross-shore or time-series view of a model opens, it is paired with an open view
        /// of the other kind for the same model. The new view takes over the existing partner's
        /// position, so opening a view never moves one the user already has.
        /// </summary>
        public override void OnViewAdded(IView view)
        {
            // Only views whose data is an XBeach1DModelBase take part in syncing or format
            // sharing. Any other view returns here before the elapsed-time check below.
            var xbm = view.Data as XBeach1DModelBase;
            if (xbm == null)
            {
                return;
            }

            var xcov = view as CrossShoreOutputView;
            var xtsv = view as TimeSeriesOutputView;

            if (xcov != null)
            {
                // This overwrites the cast result, which is null here because the view is a
                // cross-shore view. The time-series block below then runs for the partner too and
                // subscribes it to SyncCrossShorePosition.
                xtsv = FindViewWithOwner<TimeSeriesOutputView>(xbm);
                // The flag is true only when a partner exists, so a lone cross-shore view reports
                // itself as unsynchronized.
                xcov.IsSynchronizedOutputView = xtsv != null; // is there an equal time series output for this model?
                if (xtsv != null)
                {
                    xcov.CurrentCrossShorePosition = xtsv.CurrentCrossShorePosition;
                }
                xcov.CrossShorePositionChanged += SyncCrossShorePosition;
            }
            if (xtsv != null)
            {
                // If the new view is a time-series view, this finds its cross-shore partner and
                // marks it synchronized, since that partner was alone when it opened.
                xcov = FindViewWithOwner<CrossShoreOutputView>(xbm);
                if (xcov != null)
                {
                    xcov.IsSynchronizedOutputView = true;
                    xtsv.CurrentCrossShorePosition = xcov.CurrentCrossShorePosition;
                }
                xtsv.CrossShorePositionChanged += SyncCrossShorePosition;
            }

            var xetv = view as IXBeachElapsedTimeView;
            if (xetv != null)
            {
                // Every elapsed-time view shares the format provider of the first one found, so
                // all views show time the same way. FirstOrDefault may return the view being
                // added, which then just keeps its own provider.
                var otherXetv = Gui.DocumentViews.AllViews.OfType<IXBeachElapsedTimeView>().FirstOrDefault();
                if (otherXetv != null)
                {
                    xetv.CustomDateTimeFormatProvider = otherXetv.CustomDateTimeFormatProvider;
                }
            }
        }

        /// <summary>
        /// This undoes the pairing from OnViewAdded. Both views are marked unsynchronized, and the
        /// handler is removed from the views involved.
        /// </summary>
        public override void OnViewRemoved(IView view)
        {
            var xbm = view.Data as XBeach1DModelBase;
            if (xbm == null)
            {
                return;
            }

            var xcov = view as CrossShoreOutputView;
            var xtsv = view as TimeSeriesOutputView;
            if (xcov != null)
            {
                // As in OnViewAdded, this overwrites the null cast with the remaining partner, so
                // the block below clears that partner's flag too.
                xtsv = FindViewWithOwner<TimeSeriesOutputView>(xbm);
                xcov.IsSynchronizedOutputView = false;
                xcov.CrossShorePositionChanged -= SyncCrossShorePosition;
            }
            if (xtsv != null)
            {
                xcov = FindViewWithOwner<CrossShoreOutputView>(xbm);
                if (xcov != null)
                {
                    xcov.IsSynchronizedOutputView = false;
                    // The time-series handler is removed only when a cross-shore partner is still
                    // open. A time-series view closed on its own keeps its subscription.
                    xtsv.CrossShorePositionChanged -= SyncCrossShorePosition;
                }
            }

            var xetv = view as IXBeachElapsedTimeView;
            if (xetv != null)
            {
                // After a removal, the closing view takes the provider of an elapsed-time view
                // that is still listed, which may be itself.
                var otherXetv = Gui.DocumentViews.AllViews.OfType<IXBeachElapsedTimeView>().FirstOrDefault();
                if (otherXetv != null)
                {
                    xetv.CustomDateTimeFormatProvider = otherXetv.CustomDateTimeFormatProvider;
                }
            }
        }

        /// <summary>
        /// Keeps the cross-shore view and the time-series view of the same model at one position.
        /// The syncingViews flag stops the recursion that setting the other view's position would
        /// cause, because that view raises CrossShorePositionChanged back into this handler.
        /// </summary>
        private void SyncCrossShorePosition(object sender, EventArgs eventArgs)
        {
            if (syncingViews)
            {
                return;
            }
            // This is set before either view is touched, so the echo event from the other view
            // returns at once.
            syncingViews = true;

            var xcov = sender as CrossShoreOutputView;
            var xtsv = sender as TimeSeriesOutputView;

            if (xcov != null)
            {
                xtsv = FindViewWithOwner<TimeSeriesOutputView>(xcov.Data);
                if (xtsv != null)
                {
                    xtsv.CurrentCrossShorePosition = xcov.CurrentCrossShorePosition;
                }
                // The flag must be cleared on this early return as well, or every later position
                // change would be ignored.
                syncingViews = false; // done
                return;
            }
            if (xtsv != null)
            {
                xcov = FindViewWithOwner<CrossShoreOutputView>(xtsv.Data);
                if (xcov != null)
                {
                    xcov.CurrentCrossShorePosition = xtsv.CurrentCrossShorePosition;
                }
            }
            syncingViews = false; // done
        }

        /// <summary>
        /// Matches by reference on Data, so only views showing that exact model instance count.
        /// When several views match, only the first one is returned.
        /// </summary>
        private TView FindViewWithOwner<TView>(object owner) where TView : IView
        {
            return Gui.DocumentViews.AllViews.OfType<TView>().FirstOrDefault(v => v.Data == owner);
        }
    }
}
