/*
 * Keeps a list of distinct markers for one scene and lets them all be reset together. Clear, which
 * Unload also calls, empties the list and drops the scene reference.
 */
using System;
using System.Collections.Generic;
using PastRoller.SceneEntities;
using SynapseGaming.LightingSystem.Core;

namespace PastRoller.Managers
{
    public class MarkerManager : IManagerService
    {
        private SceneInterface sceneInterface;
        private readonly List<Marker> _markers;

        public MarkerManager(SceneInterface sceneInterface)
        {
            this.sceneInterface = sceneInterface;
            _markers = new List<Marker>();
            ManagerProcessOrder = 10;
        }

        public void Unload()
        {
            Clear();
        }

        public void ApplyPreferences(ISystemPreferences preferences)
        {
        }

        public void Clear()
        {   
            // After this, OwnerSceneInterface returns null, and nothing in this class assigns the
            // field again.
            sceneInterface = null;
            _markers.Clear();
        }

        public void Reset()
        {
            foreach (var m in _markers)
            {
                m.Reset();
            }
        }

        public IManagerServiceProvider OwnerSceneInterface
        {
            get { return sceneInterface; }
        }

        public Type ManagerType
        {
            get { return typeof (MarkerManager); }
        }


        public int ManagerProcessOrder { get; set; }


        public void AddMarker(Marker marker)
        {
            // Contains uses the list's equality check, so adding a marker that is already present
            // does nothing.
            if (!_markers.Contains(marker))
            {
                _markers.Add(marker);
            }
        }

        public IList<Marker> GetMarkers()
        {
            // The wrapper stays tied to the list, so callers see later adds and clears but cannot
            // change the list through it.
            return _markers.AsReadOnly();
        }
    }
}
