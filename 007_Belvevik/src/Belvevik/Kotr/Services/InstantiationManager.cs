using System;
using UnityEngine;

namespace Belvevik.Kotr.Services
{
    /// <summary>
    /// Per-frame budget for prefab loads and instantiations. Every AsyncInstantiator shares the one
    /// instance from ClientSingleton, so their limits are combined. ResetAtFrameEnd must run once
    /// per frame; otherwise the counters keep growing and the budgets stay used up.
    /// </summary>
    public class InstantiationManager
    {
        /// <summary>
        /// Max amount of loads allowed per frame
        /// </summary>
        private int _maxLoadsPerFrame;

        /// <summary>
        /// Max amount of instantiations allwed per frame.
        /// </summary>
        private int _maxInstantiationsPerFrame;

        /// <summary>
        /// Current loads this frame. This gets reset at frame end.
        /// </summary>
        private int _loadsThisFrame;

        /// <summary>
        ///  Keeps track of ammount of instantations past load capacity. This is to subtratce next frames capcacity, so overall 60 FPS is kept.
        /// </summary>
        private int _capacityDeltaForLoads;

        /// <summary>
        /// Current amount of instantiations this frame. This gets reset at frame end.
        /// </summary>
        private int _instantiationsThisFrame;

        public InstantiationManager(int loadsPerFrame, int instantiationsPerFrame)
        {
            _maxLoadsPerFrame = loadsPerFrame;
            _maxInstantiationsPerFrame = instantiationsPerFrame;
        }

        /// <summary>
        /// SHOULD always be called at frame end.
        /// </summary>
        public void ResetAtFrameEnd()
        {
            // Load overshoot is carried into the next frame's load budget. For example, with a
            // maximum of 4 and 6 loads counted, the delta is 2 and the next frame allows only 2.
            // Only the last frame's overshoot is carried; nothing accumulates beyond it.
            _capacityDeltaForLoads = Math.Max(0, _loadsThisFrame - _maxLoadsPerFrame);
            _loadsThisFrame = 0;
            _instantiationsThisFrame = 0;
        }

        /// <summary>
        /// Determines if there's capacity left for a prefab load.
        /// </summary>
        public bool CanTriggerLoad { get { return _loadsThisFrame < (_maxLoadsPerFrame - _capacityDeltaForLoads); } }

        /// <summary>
        /// Adds one to total number of loads for this frame.
        /// </summary>
        public void NotifyLoadInProgress() { _loadsThisFrame++; }

        /// <summary>
        /// Determines if there's capacity left for an instantiation.
        /// </summary>
        public bool CanTriggerInstantiation { get { return _instantiationsThisFrame < _maxInstantiationsPerFrame; } }

        /// <summary>
        /// Adds one to total number of instantiations for this frame.
        /// </summary>
        public void NotifyInstantiationInProgress() { _instantiationsThisFrame++; }
    }
}
