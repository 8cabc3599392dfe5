using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using ObraZo.Utils.Aop;
using SharpMap.Api;
using SharpMap.Api.Layers;

namespace SharpMap.Rendering
{
    /// <summary>
    /// Renders a layer offscreen on a single static background queue shared by all instances.
    /// </summary>
    public class AsyncOffscreenRenderer : IDisposable
    {
        /// <summary>
        /// One queue and one worker thread serve every instance, so a slow layer delays the
        /// background renders of all the others.
        /// </summary>
        private static readonly SingleThreadedWorkQueue StaticRenderQueue = new SingleThreadedWorkQueue("Async offscreen renderer");
        private readonly ILayer layer;
        private RectangleF lastExtent;
        private Bitmap lastBitmap;
        private bool asyncRenderingFinished;
        /// <summary>
        /// Starts signalled so that WaitTillIdle returns at once when nothing has been queued yet.
        /// </summary>
        private readonly ManualResetEvent renderingIdle = new ManualResetEvent(true);

        // Only swap one bitmap and one extent at any given time
        private readonly object swapLock = new object();
        /// <summary>
        /// Volatile because the worker thread sets it and the GUI thread reads it without taking a
        /// lock.
        /// </summary>
        private volatile bool isIdle = true;

        
        public AsyncOffscreenRenderer(ILayer layer)
        {
            this.layer = layer;
            // Subscribes to the map for the renderer's whole life; Dispose removes the handler
            // again.
            layer.Map.MapRendered += Map_MapRendered;
        }

        /// <summary>
        /// Enqueue a new Render Action to the sharedQueueIdle worker queue for a certain IMap 
        /// or use the last rendered IMage if this can be done.
        /// Render the last Image to the provided Graphics object g.
        /// </summary>
        /// <param name="g">Graphics to render to</param>
        /// <param name="map">Current Map</param>
        /// <param name="actualRender">Actual render commands (perhaps)</param>
        /// <param name="async">Boolean switch wether to use the async rendering</param>
        public void OnRender(Graphics g, IMap map, Action<Graphics, IMap> actualRender, bool async = true)
        {
            // The synchronous path draws straight to g and leaves the cached bitmap and extent
            // untouched.
            if (!async)
            {
                actualRender(g, map); 
                return;
            }
            //Create a snapshot of the current map view extent
            var theme = layer.Theme;
            var envelope = layer.Envelope;

            var currentExtent =GetMapViewExtent(map);
            // A render request raised by this renderer's own finished job is consumed here, so it
            // draws the cached bitmap instead of queueing another render.
            bool reRenderRequired = !asyncRenderingFinished && layer.RenderRequired;
            asyncRenderingFinished = false;

            //Render to offscreen image if needed
            if (reRenderRequired || !Equals(lastExtent, currentExtent))
            {
                // At most one job per instance is queued at a time. While one runs, RenderRequired
                // asks for another pass so the newest extent is rendered later.
                if (isIdle)
                {
                    //Enqueue a new render action to be run later in the background
                    renderingIdle.Reset();
                    isIdle = false;
                    StaticRenderQueue.Enqueue(() =>
                        {
                            try
                            {
                                // The extent is measured again on the worker because the view may
                                // have moved since the request was queued.
                                var realCurrentExtent = GetMapViewExtent(map);
                                var renderedBitmap = new Bitmap(map.Size.Width, map.Size.Height);
                                using (Graphics offscreenMapGraphics = Graphics.FromImage(renderedBitmap))
                                {
                                    actualRender(offscreenMapGraphics, map);
                                }
                                // The bitmap and its extent are swapped together under the lock,
                                // so the drawing code below never pairs a new image with an old
                                // extent.
                                lock (swapLock)
                                {
                                    if (lastBitmap != null)
                                        lastBitmap.Dispose(); // one backup only
                                    lastBitmap = renderedBitmap;

                                    // Store extent that was actually rendered (can be different from measured properties above if we are rendering past events)
                                    lastExtent = realCurrentExtent;
                                }

                                // Request main GUI thread to realize we are done and draw our new image
                                layer.RenderRequired = true;
                                asyncRenderingFinished = true;
                            }
                            finally // make sure isIdle is always set even on exception
                            {
                                // This runs on failure too. Otherwise isIdle stays false, no later
                                // render is queued, and WaitTillIdle blocks forever.
                                isIdle = true;
                                renderingIdle.Set();
                            }
                        });
                }
                else
                {
                    layer.RenderRequired = true;
                }
            }

            // Draw last rendered map or rendering of this moment (if this is being executed in the background)
            lock (swapLock)
            {
                // Until the first background render finishes there is nothing to draw.
                if (lastBitmap == null)
                    // this is being executed presumably asynchronously
                    return;

                // The cached image is reprojected onto the current view by a shift and a scale, so
                // panning and zooming show something before the new render is ready.
                var lastBitmapSize = new RectangleF(0, 0, lastBitmap.Width, lastBitmap.Height);

                // normalize extents
                var byPixelDelta = GetCenter(lastExtent).X - GetCenter(currentExtent).X;
                var byPixelDeltaY = GetCenter(lastExtent).Y - GetCenter(currentExtent).Y;

                var scaleX = lastExtent.Width / currentExtent.Width;
                var scaleY = lastExtent.Height / currentExtent.Height;

                // Zoom changes beyond 100x either way are skipped, because the stretched image
                // would be unusable.
                if (scaleX < 0.01 || scaleX > 100) return;

                // shift by pixels
                var normalizedDx = byPixelDelta / map.PixelWidth;
                // Negated because world Y grows upward while screen Y grows downward.
                var normalizedDy = -(byPixelDeltaY / map.PixelHeight);

                // Skips huge pixel offsets, such as those caused by a zero or near-zero pixel
                // size.
                if (Math.Abs(normalizedDx) > 1e6 || Math.Abs(normalizedDy) > 1e6)
                    return;

                // set scale
                scaleX = scaleX / lastBitmap.Width * layer.Image.Width;
                scaleY = scaleY / lastBitmap.Height * layer.Image.Height;

                // rendered image has additional margins to prevent showing white pieces outside when moving faster than background rendering can keep up..
                normalizedDx -= (lastBitmap.Width - layer.Image.Width) / 2f;
                normalizedDy -= (lastBitmap.Height - layer.Image.Height) / 2f;

                // center zoom
                var extraScaleOffsetX = -(scaleX * lastBitmapSize.Width - lastBitmapSize.Width) / 2f;
                var extraScaleOffsetY = -(scaleY * lastBitmapSize.Height - lastBitmapSize.Height) / 2f;

                var finalRectangle = new RectangleF(normalizedDx + extraScaleOffsetX, normalizedDy + extraScaleOffsetY, lastBitmapSize.Width * scaleX, lastBitmapSize.Height * scaleY);

                g.DrawImage(lastBitmap, finalRectangle, lastBitmapSize, GraphicsUnit.Pixel);
            }
        }

        private void Map_MapRendered(Graphics g)
        {
            if (asyncRenderingFinished)
            {
                layer.RenderRequired = true; // force redraw of entire layer
            }
        }

        private static PointF GetCenter(RectangleF rect)
        {
            return new PointF((rect.Left + rect.Right) / 2.0f, (rect.Top + rect.Bottom) / 2.0f);
        }

        private static RectangleF GetMapViewExtent(IMap map)
        {
            // The width uses map.Zoom, which is taken here as the world width of the view.
            return new RectangleF((float)map.WorldLeft, (float)(map.WorldTop - map.WorldHeight), (float)map.Zoom, (float)map.WorldHeight);
        }

        /// <summary>
        /// Wait (block) until all queued rendering requests have been completed
        /// </summary>
        public void WaitTillIdle()
        {
            // The worker thread must not wait on itself, or it would deadlock when called from a
            // queued render.
            if (Thread.CurrentThread.ManagedThreadId != StaticRenderQueue.GetThreadId())
            {
                renderingIdle.WaitOne();
            }
        }

        public void Dispose()
        {
            layer.Map.MapRendered -= Map_MapRendered;
            // Waits for any queued render first so the worker cannot assign lastBitmap after it
            // has been disposed.
            WaitTillIdle();
            if (lastBitmap != null)
                lastBitmap.Dispose();
        }
    }

}
