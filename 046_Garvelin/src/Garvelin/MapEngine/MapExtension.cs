/*
 * Base class for map extensions. Subclasses supply an Identifier and a Setup. The constructor
 * gives them three empty painter lists: dynamic layers, and painters for before and after the
 * vector scene. The scene manager and engine are assigned from inside the assembly. UpdateFollow
 * forwards to the engine, so MapEngine must be set first.
 */
using System;
using System.Collections.Generic;
using Garvelin.Charts.Management;
using Garvelin.Components.Common;
using Garvelin.Desktop.MapEngine.NewEngine;
using Garvelin.iOS.MapEngine;

namespace Garvelin.MapEngine
{
    public abstract class MapExtension
    {
        public abstract string Identifier { get; }
        public abstract void Setup();

        public MapExtension()
        {
            DynamicLayerPainters = new List<IDynamicLayerPainter>();
            PreVectorScenePainters = new List<IDynamicLayerPainter>();
            PostVectorScenePainters = new List<IDynamicLayerPainter>();
        }

        public IMapSceneManager MapSceneManager { get; internal set; }
        public Garvelin.Desktop.MapEngine.NewEngine.MapEngine MapEngine { get; internal set; }
        public IList<IDynamicLayerPainter> DynamicLayerPainters { get; private set; }
        public IList<IDynamicLayerPainter> PreVectorScenePainters { get; private set; }
        public IList<IDynamicLayerPainter> PostVectorScenePainters { get; private set; }

        public void CallSetup()
        {
            Setup();
        }

        protected internal virtual void MapViewAppeared()
        {
        }

        protected internal virtual void MapViewDisappeared()
        {
        }

        /// <summary>
        /// Does nothing while MainThreadInvokeAction is unset; otherwise the delegate decides how
        /// and where the action runs.
        /// </summary>
        protected void InvokeOnMainThread(Action action)
        {
            if (MainThreadInvokeAction != null)
                MainThreadInvokeAction(action);
        }

        public Action<Action> MainThreadInvokeAction { get; set; }

        public void UpdateFollow(float heading, double latitude, double longitude, Speed speed)
        {
            MapEngine.UpdateFollow(heading, latitude, longitude, speed);
        }
    }
}
