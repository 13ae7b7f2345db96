using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace PastRoller.Tests
{
    /// <summary>
    /// One GameApplication for the whole test run (MonoGame allows one Game per process), stepped a frame at a
    /// time. Keys reach the game through MonoGame's own keyboard state, as the keyboard would press them.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        private readonly List<Keys> _keys = new List<Keys>();

        public GameApplication Game { get; private set; }
        public string SaveFolder { get; private set; }

        public GameFixture()
        {
            SaveFolder = Path.Combine(Path.GetTempPath(), "pastroller-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("PASTROLLER_SAVE_DIR", SaveFolder);
            Game = new GameApplication();
            typeof(Keyboard).GetMethod("SetKeys", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { _keys });
            Frame();
        }

        /// <summary>Loads a state the way the game does and waits until it is the active, loaded one.</summary>
        public void LoadGameState(Indiefreaks.Xna.Core.GameState state)
        {
            Game.LoadGameState(state);
            RunUntil(() => Indiefreaks.Xna.Core.Application.GameState == state && state.IsLoadingComplete, state.GetType().Name);
        }

        public void Frame()
        {
            Game.RunOneFrame();
        }

        public void Run(double seconds)
        {
            var watch = Stopwatch.StartNew();
            while (watch.Elapsed.TotalSeconds < seconds)
                Frame();
        }

        public void RunUntil(Func<bool> condition, string what, double timeout = 30)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed.TotalSeconds < timeout, "timed out waiting for " + what);
                Frame();
            }
        }

        /// <summary>Holds the key for two frames, then releases it.</summary>
        public void Press(Keys key)
        {
            Hold(key);
            Frame();
            Release(key);
        }

        public void Hold(Keys key)
        {
            _keys.Add(key);
            Frame();
        }

        public void Release(Keys key)
        {
            _keys.Remove(key);
            Frame();
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
