// Stand-in for the Indiefreaks Game Framework (IGF): a game screen made of layers, whose content loads before it shows.
using System;
using System.Collections.Generic;
using Indiefreaks.Xna.Rendering;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using SynapseGaming.LightingSystem.Core;

namespace Indiefreaks.Xna.Core
{
    public abstract class GameState : IDisposable, IContentCatalogue
    {
        private readonly List<ILayer> _layers = new List<ILayer>();
        private readonly Queue<IContentHost> _waitingHosts = new Queue<IContentHost>();
        private readonly ContentManager _content;
        private readonly bool _ownsContent;
        private int _hostCount;
        private int _loadedCount;

        protected GameState(string name, Application application)
            : this(name, application, true, 0, 0, default(DetailPreference), default(DetailPreference))
        {
        }

        protected GameState(string name, Application application, bool useApplicationContent, int bufferWidth, int bufferHeight, DetailPreference precisionMode, DetailPreference lightingRange)
        {
            Application = application;
            _ownsContent = !useApplicationContent;
            _content = _ownsContent ? new ContentManager(application.Services, application.Content.RootDirectory) : application.Content;
        }

        public event EventHandler LoadingCompleted;

        public Application Application { get; private set; }

        public SceneInterface SunBurn
        {
            get { return Application.SunBurn; }
        }

        public bool IsLoadingComplete { get; private set; }

        /// <summary>
        /// Share of the PreLoad'ed content hosts loaded so far, 0 to 100.
        /// </summary>
        public float LoadingPercentage
        {
            get { return _hostCount == 0 ? 100f : 100f * _loadedCount / _hostCount; }
        }

        public abstract void Initialize();

        public virtual void Update(GameTime gameTime)
        {
        }

        public void PreLoad(IContentHost host)
        {
            _hostCount++;
            _waitingHosts.Enqueue(host);
            if (IsLoadingComplete)
                LoadContent(int.MaxValue);
        }

        /// <summary>
        /// A host added by a loading host loads at once: the caller uses its content next.
        /// </summary>
        void IContentCatalogue.Add(IContentHost host)
        {
            _hostCount++;
            Load(host);
        }

        public void AddLayer(ILayer layer)
        {
            _layers.Add(layer);
            var host = layer as IContentHost;
            if (host != null)
                PreLoad(host);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && _ownsContent)
                _content.Unload();
        }

        /// <summary>
        /// Runs once every PreLoad'ed host is loaded; raises LoadingCompleted.
        /// </summary>
        protected virtual void OnLoadingCompleted()
        {
            LoadingCompleted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Loads up to count waiting hosts; completes the loading when none is left.
        /// </summary>
        internal void LoadContent(int count)
        {
            for (; count > 0 && _waitingHosts.Count > 0; count--)
                Load(_waitingHosts.Dequeue());
            if (_waitingHosts.Count == 0 && !IsLoadingComplete)
            {
                IsLoadingComplete = true;
                OnLoadingCompleted();
            }
        }

        private void Load(IContentHost host)
        {
            host.LoadContent(this, _content);
            _loadedCount++;
        }

        internal void Draw(GameTime gameTime)
        {
            foreach (var layer in _layers.ToArray())
            {
                if (!layer.IsVisible)
                    continue;
                layer.BeginDraw(gameTime);
                layer.Draw(gameTime);
            }
        }
    }
}
