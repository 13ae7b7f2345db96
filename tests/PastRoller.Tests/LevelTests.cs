/*
 * Drives the running game through the shared fixture to check levels from end to end: starting a
 * level from the main menu, rolling the ball, grading markers, pausing and retrying, the level's
 * time events and the ground height used for collisions. Each test that plays a level goes through
 * StartLevel, which clears the managers, signs in on the title screen, picks level 1 and submits a
 * spawn point, and most of them leave through LeaveToMainMenu or RunUntilLoaded. Markers and other
 * entities are placed with Submit at an x on the ball's line, and private state such as the HUD
 * layer and the time event table is read by reflection. Two tests instead build a TimeEventManager
 * or FPCollisionManager directly with a null argument and feed it values by hand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Sessions;
using Indiefreaks.Xna.Sessions.Live;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PastRoller.Components.Sunburn;
using PastRoller.Game;
using PastRoller.Layers;
using PastRoller.Managers;
using PastRoller.SceneEntities;
using PastRollerSharedContent;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
using Xunit;
using State = PastRoller.SceneEntities.Marker.MarkerState;
using TimeEvent = PastRoller.Managers.TimeEvent;

namespace PastRoller.Tests
{
    /// <summary>
    /// Tests in the "game" collection run one after another and share one GameFixture, so they
    /// drive the same game and the same static state, such as GameApplication.IsPaused.
    /// </summary>
    [Collection("game")]
    public class LevelTests
    {
        private readonly GameFixture _game;

        public LevelTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void PlayingALevelGradesItsMarkersThenScoresSavesTheRecordAndGoesToTheNarration()
        {
            var level = StartLevel(Difficulty.Normal, 1f);
            var hud = Hud(level);
            // The first marker is hit on purpose and the second is left alone so that it is
            // missed.
            var first = Submit(new JumpMarker(), 40);
            var last = Submit(new JumpMarker(), 70);
            // The level title shows until Enter starts the ball.
            Assert.True(hud.LevelTitleActivated);

            _game.Press(Keys.Enter);
            _game.RunUntil(() => level.PlayerBall.IsMoving, "the ball rolling");
            Assert.False(hud.LevelTitleActivated);
            // HitWithA waits until the marker's box touches the ball's sphere, then presses Enter,
            // so the grade depends on where the ball is in that frame and may be any of the three
            // hit grades.
            HitWithA(level, first);
            Assert.Contains(first.State, new[] { State.Perfect, State.Early, State.Late });
            Assert.True(level.Player.Points > 0);
            Assert.False(GameApplication.IsPaused);

            _game.RunUntil(() => last.State == State.Miss, "the missed marker", 5);
            // The test expects one heart left after one hit and one miss in Normal.
            Assert.Equal(1, level.Player.Lives);
            _game.RunUntil(() => hud.ScoringActivated, "the scoring screen");
            Assert.False(level.PlayerBall.IsMoving);
            // A SaveGame loaded again from storage must hold this level's points as the best
            // Normal score for level 1, which shows that reaching the scoring screen wrote the
            // record.
            var saved = new SaveGame();
            saved.Load();
            Assert.Equal(level.Player.Points, saved.GetHighScoreItems(Difficulty.Normal, 1)[0].Score);

            // The first Enter moves the HUD from scoring to the narration, and the second leaves
            // the level for the narration state.
            _game.Press(Keys.Enter);
            Assert.True(hud.NarrationActivated);
            _game.Press(Keys.Enter);
            RunUntilLoaded<NarrationGameState>();
        }

        [Fact]
        public void BackOrStartPausesWithResumeRetryAndMenu()
        {
            var level = StartLevel(Difficulty.Normal, 1f);
            // This marker sits far beyond anywhere the ball gets during the test, so it is never
            // reached or graded.
            Submit(new JumpMarker(), 10000);
            StartRolling(level);

            // Back pauses the game, and the ball's x must not change over 0.3 s of frames while
            // the player input is disabled.
            _game.Press(Keys.Back);
            Assert.True(GameApplication.IsPaused);
            var x = level.PlayerBall.World.Translation.X;
            _game.Run(0.3);
            Assert.Equal(x, level.PlayerBall.World.Translation.X);
            Assert.False(level.Player.Enabled);
            // Enter on the first pause entry resumes, and both the rolling and the input come
            // back.
            _game.Press(Keys.Enter);
            _game.RunUntil(() => !GameApplication.IsPaused, "resume");
            Assert.True(level.PlayerBall.IsMoving);
            Assert.True(level.Player.Enabled);

            // Space pauses as well; Down then Enter picks the second entry, retry.
            _game.Press(Keys.Space);
            Assert.True(GameApplication.IsPaused);
            _game.Press(Keys.Down);
            _game.Press(Keys.Enter);
            _game.RunUntil(() => Hud(level).LevelTitleActivated && level.Player.Enabled && !GameApplication.IsPaused, "retry");
            // Retry puts the ball back at x 0 and keeps exactly one Player component on it, the
            // level's current one, rather than adding a second.
            Assert.Equal(0, level.PlayerBall.World.Translation.X);
            Assert.Equal(new[] { level.Player }, level.PlayerBall.Components.OfType<PastRoller.Logic.Player>());
            StartRolling(level);

            // Two Downs reach the third pause entry, which returns to the main menu.
            _game.Press(Keys.Back);
            _game.Press(Keys.Down);
            _game.Press(Keys.Down);
            _game.Press(Keys.Enter);
            RunUntilLoaded<MainMenuGameState>();
        }

        [Fact]
        public void LevelEventsBecomeTimeEventsStartedByTheBallAndPausedWithTheGame()
        {
            var level = StartLevel(Difficulty.Normal, 2f);
            Submit(new JumpMarker(), 10000);
            // This is the same manager that the MusicComponent queues into, so Events reads what
            // the level loaded.
            var manager = Application.SunBurn.GetManager<TimeEventManager>();
            var musicObject = new SceneObject();
            musicObject.Components.Add(new MusicComponent());
            // The music object gets the ball's mesh for its bounds in Submit, so the ball meets it
            // at about x 30.
            Submit(musicObject, 30);

            // Level_1's events, their start times divided by the level speed.
            var events = Events(manager).OrderBy(e => e.StartTime).ToList();
            Assert.Equal(new[] { typeof(SoundTimeEvent), typeof(AnimationTimeEvent), typeof(VibrationTimeEvent), typeof(FogTimeEvent), typeof(HDRTimeEvent), typeof(ControlTimeEvent) }, events.Select(e => e.GetType()));
            // At speed 2 an event listed at 3 s here starts 6 s in at speed 1, and the last one
            // (ControlTimeEvent) runs from 3 to 3.25 s.
            Assert.Equal(new[] { 0f, 0f, 0.5f, 1f, 2f, 3f }, events.Select(e => e.StartTime));
            Assert.Equal(3.25f, events[5].EndTime);
            // The manager does not start when the events are queued; it starts only when the ball
            // reaches the music object.
            Assert.False(manager.IsStarted);

            StartRolling(level);
            _game.RunUntil(() => manager.IsStarted, "the ball reaching the music object");
            Assert.InRange(level.PlayerBall.World.Translation.X, 25f, 31f);
            // A second of pause must not let the vibration at 0.5 s run, which shows that paused
            // time is not counted.
            _game.Press(Keys.Back);
            _game.Run(1);
            Assert.Equal(0, events[2].ExcecutionCount);
            _game.Press(Keys.Enter);
            // The control event, from 3 to 3.25 s, disables the player while the game is unpaused;
            // afterwards the controls must come back within the limit.
            _game.RunUntil(() => !level.Player.Enabled && !GameApplication.IsPaused, "the control event locking the controls", 5);
            Assert.True(events[2].ExcecutionCount > 0);
            _game.RunUntil(() => level.Player.Enabled, "the controls back", 2);

            // Unknown names stop the level's events; a sound of another difficulty and a vibration without beat are left out.
            var count = Events(manager).Count;
            Assert.Throws<Exception>(() => Convert(new VibrationEvent { bpm = 60, motor = "Middle" }));
            Assert.Throws<Exception>(() => Convert(new ControlEvent { action = "HighJump" }));
            // The bpm 0 vibration uses the same motor name that throws above, so it must be
            // dropped before its motor is read; with no throw and an unchanged count, neither
            // event was queued.
            Convert(new SoundEvent { difficulty = "plus", songPath = "level1" }, new VibrationEvent { bpm = 0, motor = "Middle" });
            Assert.Equal(count, Events(manager).Count);
            LeaveToMainMenu(level);
        }

        [Fact]
        public void MarkersGradeByDistanceAndHeartsFollowSuccessesAndMisses()
        {
            // With speed 1.25 every grade's points are scaled, and Plus is the difficulty in which
            // losing the last heart ends the game.
            var level = StartLevel(Difficulty.Plus, 1.25f);
            var player = level.Player;
            Submit(new JumpMarker(), 10000);

            // Perfect within Margin (0.7) of the half width around the centre, else Early before it and Late after it;
            // points times the level speed. The fifth success adds a heart.
            foreach (var grade in new[] { (0f, State.Perfect, 100), (-0.65f, State.Perfect, 100), (0.65f, State.Perfect, 100), (-0.75f, State.Early, 50), (0.75f, State.Late, 50) })
            {
                // Each marker stands at 500, far from the ball, which has not started rolling, so
                // CompleteMarker is called directly with the position to grade.
                var marker = Submit(new JumpMarker(), 500);
                var box = marker.WorldBoundingBox;
                var points = player.Points;
                // The offset is a fraction of the half width from the centre: -0.75 puts the point
                // 0.75 of the half width before the centre, past the 0.7 margin, so the grade is
                // Early and earns (int)(50 × 1.25) = 62 points; 0.65 stays inside and earns
                // (int)(100 × 1.25) = 125.
                marker.CompleteMarker(new Vector3(500 + grade.Item1 * (box.Max.X - box.Min.X) / 2, 1, 0));
                Assert.Equal(grade.Item2, marker.State);
                Assert.Equal((int)(grade.Item3 * 1.25f), player.Points - points);
            }
            Assert.Equal(3, player.Lives);
            Assert.Equal(0, player.ConsecutiveSuccess);
            // AddSucess is called directly, without markers, to fill the gauge; fifteen successes
            // end at five hearts.
            for (var i = 0; i < 15; i++)
                player.AddSucess();
            Assert.Equal(5, player.Lives);

            // A marker left behind the ball is a miss: no points, a heart and the gauge lost.
            player.AddSucess();
            // At x -10 the marker is already behind the ball at x 0, and a single frame grades it
            // as missed.
            var missed = Submit(new JumpMarker(), -10);
            _game.Frame();
            Assert.Equal(State.Miss, missed.State);
            Assert.Equal(4, player.Lives);
            Assert.Equal(0, player.ConsecutiveSuccess);

            // An end marker completes only while the start marker's button is held; the held section is one action:
            // one step of the gauge, and releasing early or missing the start marker costs one heart.
            var end = Submit(new EndShrinkMarker(), 0);
            // With no start marker held, X leaves the end marker Waiting.
            _game.Press(Keys.X);
            Assert.Equal(State.Waiting, end.State);
            var start = Submit(new StartShrinkMarker(), 0);
            var before = player.Points;
            // One X press over the start marker completes both markers as Perfect; the pair counts
            // as one success and one step of the gauge.
            _game.Press(Keys.X);
            Assert.Equal(State.Perfect, start.State);
            Assert.Equal(State.Perfect, end.State);
            Assert.True(player.Points - before >= 250);
            Assert.Equal(4, player.Lives);
            Assert.Equal(1, player.ConsecutiveSuccess);
            // Held for a second, the trail adds its 50 points per second once, whatever the frame length and however
            // many start markers the level holds.
            Submit(new StartShrinkMarker(), 0);
            // The button stays held across the frames of Run(1), and the range allows for frame
            // timing around the 50 points a second.
            _game.Hold(Keys.X);
            var live = player.LivePoints;
            _game.Run(1);
            Assert.InRange(player.LivePoints - live, 40, 60);
            // Releasing before any end marker ends the trail and costs one heart, 4 to 3.
            _game.Release(Keys.X);
            Assert.False(player.OnTrail);
            Assert.Equal(3, player.Lives);
            Submit(new StartShrinkMarker(), 10);
            var untouchedEnd = Submit(new EndShrinkMarker(), 12);
            // Moving the ball to x 30 puts both the start at 10 and the end at 12 behind it, yet
            // only one heart is lost, 3 to 2.
            level.PlayerBall.World = Matrix.CreateTranslation(30, 1, 0);
            _game.Frame();
            Assert.Equal(State.Miss, untouchedEnd.State);
            Assert.Equal(2, player.Lives);
            Assert.False(GameApplication.IsPaused);

            // Losing the last heart ends the game only in Plus difficulty; the game over menu retries.
            player.Difficulty = Difficulty.Normal;
            // In Normal, four misses empty the hearts without pausing the game.
            for (var i = 0; i < 4; i++)
                player.ResetSucess();
            Assert.Equal(0, player.Lives);
            Assert.False(GameApplication.IsPaused);
            // After Restart two misses in Plus are enough to reach zero, which pauses the game
            // with the game over menu.
            player.Restart();
            player.Difficulty = Difficulty.Plus;
            player.ResetSucess();
            player.ResetSucess();
            Assert.True(GameApplication.IsPaused);
            _game.Press(Keys.Enter);
            // Retry replaces the Player object, so the level's Player must differ from the one
            // held here.
            _game.RunUntil(() => level.Player != player && level.Player.Enabled && Hud(level).LevelTitleActivated && !GameApplication.IsPaused, "retry");
            LeaveToMainMenu(level);
        }

        [Fact]
        public void TimeEventsFireInTimeOrderAndWaitWhileThePauseLasts()
        {
            // Pause state is static and shared across tests, so it is cleared before the manager
            // is driven by hand.
            GameApplication.EndPause();
            var manager = new TimeEventManager(null);
            var fired = new List<float>();
            // The events are added out of order so that the firing order can only come from their
            // times.
            foreach (var time in new[] { 2f, 0.5f, 1f })
                manager.AddTimeEvent(new Probe(time, fired));
            manager.Start();
            // The second TimeSpan is the elapsed time: 1.2 s passes 0.5 and 1 but not 2.
            manager.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1.2)));
            Assert.Equal(new[] { 0.5f, 1f }, fired);
            GameApplication.BeginPause();
            try
            {
                // While paused the 5 s are not counted; finally ends the pause even if Update
                // throws, so later tests do not start paused.
                manager.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(5)));
            }
            finally
            {
                GameApplication.EndPause();
            }
            Assert.Equal(new[] { 0.5f, 1f }, fired);
            // 1.2 + 1 = 2.2 s passes 2, so the last event now fires.
            manager.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1)));
            Assert.Equal(new[] { 0.5f, 1f, 2f }, fired);
        }

        [Fact]
        public void CollisionPointsInterpolateTheGroundHeightBetweenTheirNeighbours()
        {
            var manager = new FPCollisionManager(null);
            // Two coordinates share x 10; the assertions show that the first one, with y 4, is
            // kept.
            manager.AddCollisionCoord(new Vector3(10, 4, 1));
            manager.AddCollisionCoord(new Vector3(0, 0, 0));
            manager.AddCollisionCoord(new Vector3(10, 2, 5));
            manager.AddCollisionCoord(new Vector3(20, 0, 7));

            // At 2.5, a quarter of the way from y 0 to y 4 gives y 1, while z is not interpolated
            // but taken from the point at x 10; at 15, halfway from 4 to 0 gives 2, with z 7 from
            // the point at x 20.
            Assert.Equal(new Vector3(2.5f, 1, 1), manager.GetCollisionPoint(2.5f));
            Assert.Equal(new Vector3(15, 2, 7), manager.GetCollisionPoint(15));
            // An x before the first point or after the last gives Vector3.Zero.
            Assert.Equal(Vector3.Zero, manager.GetCollisionPoint(-5));
            Assert.Equal(Vector3.Zero, manager.GetCollisionPoint(25));

            // A level collision mesh that shares its vertex buffer registers its own vertices alone.
            var buffer = new VertexBuffer(_game.Game.GraphicsDevice, VertexPositionNormalTextureBump.VertexDeclaration, 4, BufferUsage.None);
            // The four vertices sit at x 1 to 4; with VertexBase 2 and VertexCount 2 only those at
            // 3 and 4 belong to the mesh.
            buffer.SetData(new[] { 1f, 2f, 3f, 4f }.Select(x => new VertexPositionNormalTextureBump { Position = new Vector3(x, x, 0) }).ToArray());
            var collision = new LevelCollision();
            collision.RenderableMeshes.Add(new RenderableMesh { VertexBuffer = buffer, VertexBase = 2, VertexCount = 2, MeshToObject = Matrix.Identity });
            var levelManager = Application.SunBurn.GetManager<FPCollisionManager>();
            // Clearing first leaves only this mesh's points in the shared manager, and clearing
            // again afterwards removes them for later tests.
            levelManager.Clear();
            Application.SunBurn.ObjectManager.Submit(collision);
            Assert.Equal(new[] { 3f, 4f }, levelManager.collisionPoints.Keys.OrderBy(x => x));
            Application.SunBurn.ObjectManager.Remove(collision);
            levelManager.Clear();
        }

        [Fact]
        public void SigningOutWhileTheLevelLoadsShowsTheNoticeThenTheTitle()
        {
            _game.Game.ClearManagers();
            _game.LoadGameState(new MainMenuGameState(_game.Game, false, false));
            _game.Press(Keys.Space);
            var level = new PlayGameState(_game.Game, 1, Difficulty.Normal, 1f);
            // The level loads behind a LevelLoadingGameState, and the sign-out comes before that
            // loading completes.
            _game.Game.LoadGameState(level, new LevelLoadingGameState(_game.Game, 1));
            ((LiveSessionManager)Application.SunBurn.GetManager<ISessionManager>(true)).SignOut(GameApplication.PlayerInput.PlayerIndex);
            _game.RunUntil(() => level.IsLoadingComplete, "the level");
            _game.RunUntil(() => Application.GameState is MainMenuGameState, "the main menu", 15);
        }

        /// <summary>
        /// Signs in on the title screen, starts level 1 as the story menu does and submits the spawn point as the
        /// level's scene would; returns once the level title shows.
        /// </summary>
        private PlayGameState StartLevel(Difficulty difficulty, float speedUp)
        {
            _game.Game.ClearManagers();
            _game.LoadGameState(new MainMenuGameState(_game.Game, false, false));
            _game.Press(Keys.Space);
            // PlayerInput is set once Start on the title screen signs the player in.
            _game.RunUntil(() => GameApplication.PlayerInput != null, "sign-in");
            _game.Game.SaveGame = new SaveGame();
            ((MainMenuGameState)Application.GameState).OnLevelSelected(1, difficulty, speedUp);
            _game.RunUntil(() => Application.GameState is PlayGameState && Application.GameState.IsLoadingComplete, "the level");
            var level = (PlayGameState)Application.GameState;
            // The player and its ball appear only once a spawn point is submitted.
            Submit(new SpawnPoint(), 0);
            _game.RunUntil(() => level.Player != null && level.Player.Enabled, "the level title");
            return level;
        }

        private void StartRolling(PlayGameState level)
        {
            _game.Press(Keys.Enter);
            // Enter on the level title starts the ball.
            _game.RunUntil(() => level.PlayerBall.IsMoving, "the ball rolling");
        }

        private void HitWithA(PlayGameState level, Marker marker)
        {
            _game.RunUntil(() => marker.WorldBoundingBox.Intersects(level.PlayerBall.WorldBoundingSphere), "the marker");
            _game.Press(Keys.Enter);
        }

        /// <summary>Leaves a level the way the pause menu does, from a started game.</summary>
        private void LeaveToMainMenu(PlayGameState level)
        {
            // OnReturnToMainMenu is called only from a started game, so a level still on its title
            // is started first.
            if (!level.GameStarted)
                StartRolling(level);
            level.OnReturnToMainMenu();
            RunUntilLoaded<MainMenuGameState>();
        }

        /// <summary>Waits for the state, then for its loading screen to go (a second later).</summary>
        private void RunUntilLoaded<T>() where T : GameState
        {
            _game.RunUntil(() => Application.GameState is T && Application.GameState.IsLoadingComplete, typeof(T).Name);
            // 1.1 s covers the loading screen's second with a small margin.
            _game.Run(1.1);
        }

        /// <summary>Places an entity at x on the ball's line; a scene object gets the ball's mesh for its bounds.</summary>
        private T Submit<T>(T entity, float x) where T : SceneEntity
        {
            entity.World = Matrix.CreateTranslation(x, 1, 0);
            var sceneObject = entity as SceneObject;
            if (sceneObject != null)
                foreach (var mesh in _game.Game.Content.Load<Model>("Models/Level_1/ball").Meshes)
                    sceneObject.AddModelMesh(mesh, null);
            Application.SunBurn.ObjectManager.Submit(entity);
            return entity;
        }

        private static HUDLayer Hud(PlayGameState level)
        {
            // The field is read by its private name, so renaming it in PlayGameState breaks these
            // tests.
            return (HUDLayer)typeof(PlayGameState).GetField("_hudLayer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(level);
        }

        private static List<TimeEvent> Events(TimeEventManager manager)
        {
            // The table holds one list of events for each start time; flattening it gives every
            // queued event once.
            var events = (Dictionary<float, List<TimeEvent>>)typeof(TimeEventManager).GetField("_timeEvents", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
            return events.Values.SelectMany(list => list).ToList();
        }

        /// <summary>Gives a music component these level events, as its content would, and queues them.</summary>
        private static void Convert(params PastRollerSharedContent.TimeEvent[] events)
        {
            var component = new MusicComponent();
            // LoadContent receives content whose Load returns these events whatever asset name is
            // asked for, and OnAddedToParentObject then converts them and queues them.
            component.LoadContent(null, new EventsContent(events));
            component.OnAddedToParentObject();
        }

        /// <summary>
        /// Load casts the stored object to whatever type is asked for, so a different T throws
        /// InvalidCastException.
        /// </summary>
        private sealed class EventsContent : ContentManager
        {
            private readonly object _events;

            public EventsContent(object events)
                : base(new GameServiceContainer())
            {
                _events = events;
            }

            public override T Load<T>(string assetName)
            {
                return (T)_events;
            }
        }

        /// <summary>
        /// Starts and ends at the same time and records its StartTime when processed, so the list
        /// shows the firing order.
        /// </summary>
        private sealed class Probe : TimeEvent
        {
            private readonly List<float> _fired;

            public Probe(float time, List<float> fired)
                : base(time, time)
            {
                _fired = fired;
            }

            public override void OnProcess(GameTime gameTime)
            {
                _fired.Add(StartTime);
            }
        }
    }
}
