/*
 * Moves, animates and draws the player ball. While moving, each Update advances it along X and
 * runs either the jump arc or gravity against the ground height from FPCollisionManager. It then
 * applies stepwise scaling, rolls the ball about Z and tells the object manager it moved. Jump and
 * Shrink only set state that Update consumes in later frames. The player's life count picks the
 * textures at draw time and, through UpdateTrail, the trail's colour and rate.
 */
using System.Collections.Generic;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering.Camera;
using Indiefreaks.Xna.Rendering.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using PastRoller.Managers;
using ProjectMercury;
using ProjectMercury.Emitters;
using SynapseGaming.LightingSystem.Collision;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Lights;
using SynapseGaming.LightingSystem.Rendering;

namespace PastRoller.SceneEntities
{
    public class PlayerBall : SceneObject, IContentHost
    {
        public enum JumpType
        {
            NormalJump = 1,
            HighJump,
        }

        public enum ShrinkType
        {
            Shrink = 1,
            Expand,
        }

        private bool isJump;
        private JumpType jumpType;
        private bool isShrink;
        private ShrinkType shrinkType;

        /// <summary>
        /// speedUp multiplies forward, rolling, jump and shrink or expand speeds, but not the
        /// smooth values.
        /// </summary>
        private float speed = PlayerConfig.Speed;
        private float speedUp = 1;
        private float rollingSpeed = PlayerConfig.RollingSpeed;

        private float startY = 0;

        private float jumpSpeed = PlayerConfig.JumpSpeed;
        private float jumpHeight = PlayerConfig.JumpHeight;
        private float jumpSmooth = PlayerConfig.JumpSmooth;

        private float highJumpSpeed = PlayerConfig.HighJumpSpeed;
        private float highJumpHeight = PlayerConfig.HighJumpHeight;
        private float highJumpSmooth = PlayerConfig.HighJumpSmooth;

        private float shrinkSpeed = PlayerConfig.ShrinkSpeed;
        private float shrinkSteps = PlayerConfig.ShrinkSteps;
        private float shrinkScale = PlayerConfig.ShrinkScale;

        private float expandSpeed = PlayerConfig.ExpandSpeed;
        private float expandSteps = PlayerConfig.ExpandSteps;
        private float expandScale = PlayerConfig.ExpandScale;

        private float deathZoneOffset = PlayerConfig.DeathZoneOffset;

        /// <summary>
        /// True during the rising half of a jump, false while falling.
        /// </summary>
        private bool increaseJump = false;
        private bool isMoving = false;
        /// <summary>
        /// Set by UpdateGravity when the ball rests on the ground; Jump is refused until it is
        /// true.
        /// </summary>
        private bool isCollide = false;
        private float effectiveJumpHeight = 0;
        /// <summary>
        /// Number of scale steps currently applied to the world matrix; each one is undone by
        /// dividing by the same scale.
        /// </summary>
        private int currentShrinkStep = 0;
        /// <summary>
        /// Accumulator advanced at the shrink or expand speed; each whole unit applies or removes
        /// one step.
        /// </summary>
        private float elapsedShrinkTime = 0;

        private Texture2D[] _diffuseTextures;
        private Texture2D[] _normalTextures;

        private ParticleTrigger ballTrailTrigger;
        /// <summary>
        /// Bounding radius kept in step with the applied scaling; IsCollide uses it as the gap
        /// between the ground and the ball's centre.
        /// </summary>
        private float ballRadius;

        public bool IsShrink
        {
            get { return isShrink; }
            set { isShrink = value; }
        }

        public bool IsJump
        {
            get { return isJump; }
        }

        public bool IsMoving
        {
            get { return isMoving; }
            set { isMoving = value; }
        }

        public PlayerBall(float speedUp)
        {
            base.StaticLightingType = StaticLightingType.Cast;
            base.UpdateType = UpdateType.All;
            base.CollisionType = CollisionType.None;

            currentShrinkStep = 0;
            startY = float.MinValue;
            this.speedUp = speedUp;
            _diffuseTextures = new Texture2D[6];
            _normalTextures = new Texture2D[6];
        }

        ~PlayerBall()
        {
            for (var i = 0; i < 6; i++)
            {
                _diffuseTextures[i] = null;
                _normalTextures[i] = null;
            }
        }

        public void UpdateTrail(int lives)
        {
            // Each case builds a fresh range with only some channels set and writes it to the
            // first emitter; the cast requires Emitters to be a List. Lives outside 1 to 5 leave
            // the trail unchanged. Example: 3 lives give green 0.5 to 1.0 at 15 particles per
            // second.
            var colour = new ProjectMercury.ColourRange();

            switch (lives)
            {
                case 1:
                    colour.Red = new Range(0.5f, 1.0f);
                    ((List<AbstractEmitter>) ballTrailTrigger.ParticleSystem.Effect.Emitters)[0].ReleaseColour = colour;
                    ballTrailTrigger.ParticlesPerSecond = 5;
                    break;
                case 2:
                    colour.Red = new Range(0.5f, 0.7f);
                    colour.Green = new Range(0.5f, 0.7f);
                    ((List<AbstractEmitter>) ballTrailTrigger.ParticleSystem.Effect.Emitters)[0].ReleaseColour = colour;
                    ballTrailTrigger.ParticlesPerSecond = 10;
                    break;
                case 3:
                    colour.Green = new Range(0.5f, 1.0f);
                    ((List<AbstractEmitter>) ballTrailTrigger.ParticleSystem.Effect.Emitters)[0].ReleaseColour = colour;
                    ballTrailTrigger.ParticlesPerSecond = 15;
                    break;
                case 4:
                    colour.Green = new Range(0.5f, 0.7f);
                    colour.Blue = new Range(0.5f, 0.7f);
                    ((List<AbstractEmitter>) ballTrailTrigger.ParticleSystem.Effect.Emitters)[0].ReleaseColour = colour;
                    ballTrailTrigger.ParticlesPerSecond = 20;
                    break;
                case 5:
                    colour.Blue = new Range(0.5f, 1.0f);
                    ((List<AbstractEmitter>) ballTrailTrigger.ParticleSystem.Effect.Emitters)[0].ReleaseColour = colour;
                    ballTrailTrigger.ParticlesPerSecond = 30;
                    break;
            }
        }

        public override void OnSubmittedToManager(IManagerService manager)
        {
            base.OnSubmittedToManager(manager);

            if (manager.ManagerType == typeof(IObjectManager))
            {
                ballRadius = base.ObjectBoundingSphere.Radius;
                if (ballTrailTrigger == null)
                {
                    ballTrailTrigger = new ParticleTrigger();
                    ballTrailTrigger.ParticlesPerSecond = 30;
                    ballTrailTrigger.ParticleSystemIndex = 0;
                    if (ballTrailTrigger.ParticleSystem != null)
                    {
                        ballTrailTrigger.ParticleSystem.Effect.BoundingRadius = 3f;
                    }
                    Application.SunBurn.ObjectManager.Submit(ballTrailTrigger);
                }
            }
        }

        public override void OnRemovedFromManager(IManagerService manager)
        {
            base.OnRemovedFromManager(manager);

            if (manager.ManagerType == typeof(IObjectManager))
            {
                // Expects LoadContent to have filled all six texture slots, because each one is
                // disposed here without a null check.
                Components.Clear();
                Application.SunBurn.ObjectManager.Remove(ballTrailTrigger);
                ballTrailTrigger = null;
                for (var i = 0; i < 6; i++)
                {
                    _diffuseTextures[i].Dispose();
                    _diffuseTextures[i] = null;

                    _normalTextures[i].Dispose();
                    _normalTextures[i] = null;
                }
            }
        }

        #region IContentHost Members

        public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            var model = manager.Load<Model>("Models/Level_" + ((PlayGameState) Application.GameState).Level + "/ball");

            foreach (ModelMesh mesh in model.Meshes)
            {
                AddModelMesh(mesh, null);
            }

            for (var i = 0; i <= 5; i++)
            {
                _diffuseTextures[i] = manager.Load<Texture2D>("Textures/ball_diffuse_" + i);
                _normalTextures[i] = manager.Load<Texture2D>("Textures/ball_normal_" + i);
            }
        }

        public void UnloadContent(IContentCatalogue catalogue)
        {
        }

        #endregion

        public override void Update(GameTime gameTime)
        {
            // Jump and gravity set Y before scaling. UpdateShrink multiplies the scale on the
            // right, which also scales the translation, so the computed translation is written
            // back afterwards. Nothing moves while the editor is attached.
            if (!Application.SunBurn.Editor.EditorAttached && isMoving)
            {
                var elapsedTime = (float) gameTime.ElapsedGameTime.TotalSeconds;

                var world = World;
                var translation = world.Translation;

                translation = Move(translation, elapsedTime);

                translation = UpdateJump(translation, elapsedTime);

                translation = UpdateGravity(translation, elapsedTime);

                world = UpdateShrink(world, elapsedTime);

                world.Translation = translation;
                World = Rotate(world, elapsedTime);
                Application.SunBurn.ObjectManager.Move(this);
            }

            // The trail sits 2 units behind the ball on X and is repositioned even while the ball
            // is stopped, so OnSubmittedToManager must already have created it.
            ballTrailTrigger.World = Matrix.CreateTranslation(World.Translation - new Vector3(2f, 0, 0));

            base.Update(gameTime);
        }

        public Vector3 Move(Vector3 translation, float elapsedTime)
        {
            if (isMoving)
            {
                translation.X += speed*speedUp*elapsedTime;
                // Z is forced to 0 to keep the ball in the X-Y plane. Example: speed 10, speedUp
                // 1.5 and an elapsed 0.02 s give an X step of 0.3.
                translation.Z = 0;
            }
            return translation;
        }

        public Matrix Rotate(Matrix world, float elapsedTime)
        {
            // The rotation is multiplied on the left, so it turns the ball about its own centre
            // before the world transform places it.
            return Matrix.CreateRotationZ(-elapsedTime*rollingSpeed*speedUp)*world;
        }

        public Vector3 UpdateJump(Vector3 translation, float elapsedTime)
        {
            if (isMoving && isJump)
            {
                var camera = SceneInterface.ActiveSceneInterface.GetManager<ICameraManager>(true).ActiveCamera as
                             ChaseCamera3D;

                var currentJumpHeight = jumpType == JumpType.NormalJump ? jumpHeight : highJumpHeight;
                var currentJumpSpeed = (jumpType == JumpType.NormalJump ? jumpSpeed : highJumpSpeed)*speedUp;
                var currentJumpSmooth = jumpType == JumpType.NormalJump ? jumpSmooth : highJumpSmooth;

                var jumpRise = translation.Y - startY;
                // jumpMultiplier is the fraction of the jump height already climbed, clamped to
                // 0..1. The speed falls linearly from jumpSpeed + smooth at the start height to
                // jumpSpeed - smooth at the top. Example: jump speed 10 and smooth 4 give 14 on
                // take-off, 10 halfway and 6 at the apex, with the same profile in reverse on the
                // way down.
                var jumpMultiplier = System.Math.Max(0, System.Math.Min(1, jumpRise/currentJumpHeight));

                var newsSpeed = -2*currentJumpSmooth*jumpMultiplier +
                                (currentJumpSpeed + currentJumpSmooth);

                var delta = ((increaseJump ? 1 : -1)*newsSpeed*elapsedTime);
                translation.Y += delta;
                // jumpRise was taken before this frame's step, so the apex snap happens on the
                // first frame that starts at or above the target height.
                if (increaseJump && jumpRise >= currentJumpHeight)
                {
                    translation.Y = startY + currentJumpHeight;
                    increaseJump = false;
                }
                else
                {
                    float hitLocation;
                    // Landing is only tested while falling; it snaps to the ground contact height
                    // and restores the camera chase coordinates that Jump changed.
                    if (!increaseJump && IsCollide(translation.Y, out hitLocation))
                    {
                        translation.Y = hitLocation;
                        isJump = false;
                        if (camera != null)
                        {
                            camera.ChaseCoords = Vector3.One;
                        }
                    }
                }
            }

            return translation;
        }

        public Matrix UpdateShrink(Matrix world, float elapsedTime)
        {
            if (isMoving)
            {
                // While shrinkType is still its default 0, these ternaries pick the expand values.
                var modesSpeed = (shrinkType == ShrinkType.Shrink ? shrinkSpeed : expandSpeed)*speedUp;
                var modesScale = shrinkType == ShrinkType.Shrink ? shrinkScale : expandScale;
                var modesSteps = shrinkType == ShrinkType.Shrink ? shrinkSteps : expandSteps;

                // The accumulator grows on every moving frame, even with no shrink active; Shrink
                // resets it to 0 before a new run.
                elapsedShrinkTime += elapsedTime*modesSpeed;

                // One step is applied per whole unit accumulated. The run ends on its own after
                // modesSteps steps, or earlier when a button release clears IsShrink.
                if (isShrink && currentShrinkStep < modesSteps)
                {
                    if (elapsedShrinkTime >= 1f)
                    {
                        world = world*Matrix.CreateScale(modesScale);
                        ballRadius *= modesScale;
                        currentShrinkStep++;
                        elapsedShrinkTime--;
                        if (currentShrinkStep >= modesSteps)
                        {
                            isShrink = false;
                        }
                    }
                }
                else if (!isShrink && currentShrinkStep > 0
                         &&
                         elapsedShrinkTime >= 1f)
                {
                    // Once shrinking has stopped and a unit has accumulated, the loop divides
                    // applied steps back out, decrementing the step count and the accumulator on
                    // each pass.
                    for (var i = 0; i < currentShrinkStep; i++)
                    {
                        world = world*Matrix.CreateScale(1f/modesScale);
                        ballRadius *= 1f/modesScale;
                        currentShrinkStep--;
                        elapsedShrinkTime--;
                    }
                }
            }

            return world;
        }

        public Vector3 UpdateGravity(Vector3 translation, float elapsedTime)
        {
            if (isMoving && !isJump)
            {
                float hitLocation;
                if (!IsCollide(translation.Y, out hitLocation))
                {
                    // The fall speed equals the jump's take-off speed, jumpSpeed*speedUp +
                    // jumpSmooth.
                    var gravity = jumpSpeed*speedUp + jumpSmooth;
                    translation.Y -= gravity*elapsedTime;
                    // A fall that overshoots below the contact height in one frame is clamped back
                    // to it, and that frame counts as grounded.
                    if (translation.Y <= hitLocation)
                    {
                        translation.Y = hitLocation;
                        isCollide = true;
                    }
                    else
                    {
                        isCollide = false;
                    }
                }
                else
                {
                    translation.Y = hitLocation;
                    isCollide = true;
                }
            }
            return translation;
        }

        private bool IsCollide(float y, out float hitLocationY)
        {
            var isHit = false;
            hitLocationY = y;

            // The ground height is looked up at the ball's current World X, which within Update is
            // still the previous frame's position.
            var point = Application.SunBurn.GetManager<FPCollisionManager>(true).GetCollisionPoint(World.Translation.X);
            var delta = y - point.Y;
            // A hit means the centre is within ballRadius of the ground, and hitLocationY is
            // always the ground plus the radius, hit or not. Example: ground 2, radius 1 and y 3.5
            // give a delta of 1.5, so no hit, and hitLocationY is 3.
            if (delta <= ballRadius)
            {
                isHit = true;
            }
            hitLocationY = point.Y + ballRadius;

            return isHit;
        }

        public void Jump(JumpType jumpType)
        {
            // Jumps need the ball to be moving and grounded. Clearing isCollide blocks another
            // jump until gravity sees the ground again after landing.
            if (isMoving && isCollide)
            {
                var camera = SceneInterface.ActiveSceneInterface.GetManager<ICameraManager>(true).ActiveCamera as
                             ChaseCamera3D;

                if (camera != null)
                {
                    // The chase Y component is zeroed while airborne; UpdateJump sets it back to
                    // Vector3.One on landing.
                    camera.ChaseCoords = new Vector3(1f, 0, 1f);
                }
                startY = World.Translation.Y;
                isJump = true;
                this.jumpType = jumpType;
                isCollide = false;
                increaseJump = true;
                effectiveJumpHeight = jumpHeight;
            }
        }

        public void Shrink(ShrinkType shrinkType)
        {
            if (isMoving && !isShrink)
            {
                // Repeating the same type continues from the current step count. Switching between
                // shrink and expand is only accepted once every step has been undone.
                if (this.shrinkType == shrinkType
                    ||
                    (this.shrinkType != shrinkType && currentShrinkStep == 0))
                {
                    elapsedShrinkTime = 0;
                    isShrink = true;
                    this.shrinkType = shrinkType;
                }
            }
        }

        public float DeathZoneOffset
        {
            get { return deathZoneOffset; }
        }

        public void Death()
        {
            if (isMoving)
            {
                isMoving = false;
            }
        }

        public void Start()
        {
            isMoving = true;
        }

        public void Stop()
        {
            isMoving = false;
        }

        #region Shader pass settings

        public override void RenderCustomPass(ISceneState scenestate)
        {
            // Both textures are chosen by the life count, so Lives must stay within 0 to 5 and the
            // effect must expose ModelTexture and NormalMap.
            RenderableMeshes[0].Effect.Parameters["ModelTexture"].SetValue(
                _diffuseTextures[((PlayGameState) Application.GameState).Player.Lives]);

            RenderableMeshes[0].Effect.Parameters["NormalMap"].SetValue(
                _normalTextures[((PlayGameState) Application.GameState).Player.Lives]);

            base.RenderCustomPass(scenestate);
        }

        #endregion
    }
}
