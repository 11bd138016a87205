// Stand-in for Unity's ICanvasElement, CanvasUpdate and CanvasUpdateRegistry: dirty layout and graphics are rebuilt once,
// at the start of the next frame or in Canvas.ForceUpdateCanvases.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public enum CanvasUpdate { Prelayout = 0, Layout = 1, PostLayout = 2, PreRender = 3, LatePreRender = 4, MaxUpdateValue = 5 }

    public interface ICanvasElement
    {
        void Rebuild(CanvasUpdate executing);
        Transform transform { get; }
        void LayoutComplete();
        void GraphicUpdateComplete();
        bool IsDestroyed();
    }

    public static class CanvasUpdateRegistry
    {
        static readonly List<ICanvasElement> s_LayoutQueue = new List<ICanvasElement>();
        static readonly List<ICanvasElement> s_GraphicQueue = new List<ICanvasElement>();
        static bool s_Performing;
        static int s_ScheduledFrame = -1;

        /// <summary>
        /// Both report the whole pass in this stub; Unity tracks the layout and graphic phases
        /// separately.
        /// </summary>
        public static bool IsRebuildingLayout() { return s_Performing; }
        public static bool IsRebuildingGraphics() { return s_Performing; }

        public static bool TryRegisterCanvasElementForLayoutRebuild(ICanvasElement element) { return Register(s_LayoutQueue, element); }
        public static void RegisterCanvasElementForLayoutRebuild(ICanvasElement element) { Register(s_LayoutQueue, element); }
        public static bool TryRegisterCanvasElementForGraphicRebuild(ICanvasElement element) { return Register(s_GraphicQueue, element); }
        public static void RegisterCanvasElementForGraphicRebuild(ICanvasElement element) { Register(s_GraphicQueue, element); }

        public static void UnRegisterCanvasElementForRebuild(ICanvasElement element)
        {
            s_LayoutQueue.Remove(element);
            s_GraphicQueue.Remove(element);
        }

        static bool Register(List<ICanvasElement> queue, ICanvasElement element)
        {
            if (element == null || queue.Contains(element)) return false;
            s_LayoutQueue.RemoveAll(e => !Alive(e));
            s_GraphicQueue.RemoveAll(e => !Alive(e));
            bool idle = s_LayoutQueue.Count + s_GraphicQueue.Count == 0;
            queue.Add(element);
            // One pass per frame; when nothing live was waiting, a pass is queued anyway, since EngineLoop.Reset drops queued work.
            if (idle || s_ScheduledFrame != Time.frameCount)
            {
                s_ScheduledFrame = Time.frameCount;
                // Unity runs this pass from Canvas.willRenderCanvases before rendering; this stub
                // runs it at the start of the next frame.
                EngineLoop.QueueFrameStart(PerformUpdate);
            }
            return true;
        }

        static bool Alive(ICanvasElement e)
        {
            return e != null && !e.IsDestroyed() && (!(e is Object o) || o);
        }

        static int ParentCount(ICanvasElement e)
        {
            int count = 0;
            Transform t = e.transform;
            for (t = t != null ? t.parent : null; t != null; t = t.parent) count++;
            return count;
        }

        /// <summary>
        /// Unity also culls its registered clippers between the layout and graphic passes; nothing
        /// is culled in this stub.
        /// </summary>
        public static void PerformUpdate()
        {
            if (s_Performing) return;
            s_Performing = true;
            try
            {
                var layout = new List<ICanvasElement>(s_LayoutQueue);
                s_LayoutQueue.Clear();
                layout.RemoveAll(e => !Alive(e));
                var depth = new Dictionary<ICanvasElement, int>();
                foreach (ICanvasElement e in layout) depth[e] = ParentCount(e);
                layout.Sort((a, b) => depth[a].CompareTo(depth[b]));
                for (int step = (int)CanvasUpdate.Prelayout; step <= (int)CanvasUpdate.PostLayout; step++)
                {
                    foreach (ICanvasElement e in layout) Guard(() => e.Rebuild((CanvasUpdate)step));
                }
                foreach (ICanvasElement e in layout) e.LayoutComplete();

                var graphics = new List<ICanvasElement>(s_GraphicQueue);
                s_GraphicQueue.Clear();
                graphics.RemoveAll(e => !Alive(e));
                for (int step = (int)CanvasUpdate.PreRender; step < (int)CanvasUpdate.MaxUpdateValue; step++)
                {
                    foreach (ICanvasElement e in graphics) Guard(() => e.Rebuild((CanvasUpdate)step));
                }
                foreach (ICanvasElement e in graphics) e.GraphicUpdateComplete();
            }
            finally
            {
                s_Performing = false;
            }
        }

        static void Guard(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
