/*
 * Renders a water surface as an editor-placed scene object, drawn by a custom effect whose
 * settings are all editable, saved and loaded under matching keys. Init hands the object to the
 * current game state for preloading, and LoadContent then supplies the effect, a normal map and a
 * cube map chosen by the current level. The first Update after a mesh is attached flattens that
 * mesh once in place: it lays vertices on a Y = 0 plane and derives texture coordinates from
 * position. RenderCustomPass pushes every setting into the effect and draws the first mesh, but
 * only once all three resources are present. Leaving the object manager drops the resource
 * references, and a later LoadContent call loads them again.
 */
using System;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Editor;
using SynapseGaming.LightingSystem.Serialization;
using Microsoft.Xna.Framework.Graphics;
using System.Runtime.Serialization;
using SynapseGaming.LightingSystem.Core;
using Indiefreaks.Xna.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace PastRoller.SceneEntities
{
    [EditorCreatedObject]
    public class Water : SceneObject, IContentHost
    {
        /// <summary>
        /// Defaults apply until the editor or SetObjectData replaces them, and RenderCustomPass
        /// sends the current values to the effect on every draw.
        /// </summary>
        private float transparency = 1f;
        private float bumpHeight = 0.5f;
        private float textureScaleX = 4f;
        private float textureScaleY = 4f;
        private float bumpSpeedY = 0.05f;
        private float fresnelBias = 0.025f;
        private float fresnelPower = 1f;
        private float hdrMultiplier = 1f;

        /// <summary>
        /// Colours are kept as RGB vectors for the colour picker and are sent to the effect as
        /// Vector4 with alpha 1.
        /// </summary>
        private Vector3 deepWaterColor = Color.Black.ToVector3();
        private Vector3 shallowWaterColor = Color.SkyBlue.ToVector3();
        private Vector3 reflectionColor = Color.White.ToVector3();
        private float reflectionAmount = 0.5f;

        private float waveAmplitude = 0.5f;
        private float waveFrequency = 0.1f;

        /// <summary>
        /// The effect and both textures are set only by LoadContent and cleared on removal from the
        /// object manager, and RenderCustomPass draws nothing while any of them is null.
        /// </summary>
        private Effect _effect = null;

        /// <summary>
        /// Becomes true after the first mesh has been flattened in Update, and nothing in this
        /// class clears it, so the flattening runs at most once per instance.
        /// </summary>
        private bool setup;

        private Texture2D _textureNormal = null;
        private TextureCube _textureEnv = null;

        private bool doubleSided;
        private bool sparkle;

        /// <summary>
        /// These two have no initialiser and start at 0, so the bump speed starts as (0, 0.05) and
        /// the water colour amount starts at zero.
        /// </summary>
        private float bumpSpeedX;
        private float waterAmount;

        /// <summary>
        /// When true, RenderCustomPass draws with culling off and then puts back the rasterizer
        /// state it found.
        /// </summary>
        [EditorProperty(true, Description = "Double sided", ToolTipText = "Set the double sided")]
        public bool DoubleSided
        {
            get { return doubleSided; }
            set { doubleSided = value; }
        }
        /// <summary>
        /// Sent unchanged to the effect's boolean "sparkle" parameter.
        /// </summary>
        [EditorProperty(true, Description = "Sparkle", ToolTipText = "Set the sparkle")]
        public bool Sparkle
        {
            get { return sparkle; }
            set { sparkle = value; }
        }
        /// <summary>
        /// The setter stores any value as given, with no clamping, and the next RenderCustomPass
        /// reads it.
        /// </summary>
        [EditorProperty(true, Description = "Transparency", ToolTipText = "Set the transparency")]
        [EditorNumberPadOptions(2, 0, 1, 0.05F)]
        public float Transparency
        {
            get { return transparency; }
            set { transparency = value; }
        }
        [EditorNumberPadOptions(2, 0, 2, 0.05F)]
        [EditorProperty(true, Description = "Bump Height", ToolTipText = "Set the bump height")]
        public float BumpHeight
        {
            get { return bumpHeight; }
            set { bumpHeight = value; }
        }

        /// <summary>
        /// Combined with TextureScaleY into the single Vector2 "textureScale" effect parameter.
        /// </summary>
        [EditorProperty(true, Description = "Bump texture scale X", ToolTipText = "Set the bump texture scale X")]
        [EditorNumberPadOptions(2, 0, 100, 0.01F)]
        public float TextureScaleX
        {
            get { return textureScaleX; }
            set { textureScaleX = value; }
        }

        [EditorProperty(true, Description = "Bump texture scale Y", ToolTipText = "Set the bump texture scale Y")]
        [EditorNumberPadOptions(2, 0, 100, 0.01F)]
        public float TextureScaleY
        {
            get { return textureScaleY; }
            set { textureScaleY = value; }
        }

        /// <summary>
        /// Combined with BumpSpeedY into the single Vector2 "bumpSpeed" effect parameter.
        /// </summary>
        [EditorNumberPadOptions(2, 0, 100, 0.01F)]
        [EditorProperty(true, Description = "Bump speed X", ToolTipText = "Set the bump speed X")]
        public float BumpSpeedX
        {
            get { return bumpSpeedX; }
            set { bumpSpeedX = value; }
        }

        [EditorProperty(true, Description = "Bump speed Y", ToolTipText = "Set the bump speed Y")]
        [EditorNumberPadOptions(2, 0, 100, 0.01F)]
        public float BumpSpeedY
        {
            get { return bumpSpeedY; }
            set { bumpSpeedY = value; }
        }

        [EditorProperty(true, Description = "Fresnel bias", ToolTipText = "Set the fresnel biass")]
        [EditorNumberPadOptions(2, 0, 1, 0.05F)]
        public float FresnelBias
        {
            get { return fresnelBias; }
            set { fresnelBias = value; }
        }

        [EditorProperty(true, Description = "Fresnel Power", ToolTipText = "Set the fresnel power")]
        [EditorNumberPadOptions(2, 0, 10, 0.1F)]
        public float FresnelPower
        {
            get { return fresnelPower; }
            set { fresnelPower = value; }
        }
        [EditorNumberPadOptions(2, 0, 100, 1F)]
        [EditorProperty(true, Description = "HDR Multiplier", ToolTipText = "Set the hdr multiplier")]
        public float HDRMultiplier
        {
            get { return hdrMultiplier; }
            set { hdrMultiplier = value; }
        }

        /// <summary>
        /// Edited through a colour picker and sent to the effect as "deepColor" with alpha 1.
        /// </summary>
        [EditorProperty(true, Description = "Deep water color", ToolTipText = "Set the deep water color",
            ControlType = ControlType.ColorPicker)]
        public Vector3 DeepWaterColor
        {
            get { return deepWaterColor; }
            set { deepWaterColor = value; }
        }
        [EditorProperty(true, Description = "Shallow water color", ToolTipText = "Set the shallow water color",
            ControlType = ControlType.ColorPicker)]
        public Vector3 ShallowWaterColor
        {
            get { return shallowWaterColor; }
            set { shallowWaterColor = value; }
        }
        [EditorProperty(true, Description = "Reflection color", ToolTipText = "Set the reflection color",
            ControlType = ControlType.ColorPicker)]
        public Vector3 ReflectionColor
        {
            get { return reflectionColor; }
            set { reflectionColor = value; }
        }
        [EditorProperty(true, Description = "Reflection amount", ToolTipText = "Set the reflection amount")]
        [EditorNumberPadOptions(2, 0, 2, 0.1F)]
        public float ReflectionAmount
        {
            get { return reflectionAmount; }
            set { reflectionAmount = value; }
        }
        /// <summary>
        /// Starts at 0 because its field has no initialiser, unlike the other numeric settings.
        /// </summary>
        [EditorProperty(true, Description = "Water color amount", ToolTipText = "Set the water color amount")]
        [EditorNumberPadOptions(2, 0, 2, 0.1F)]
        public float WaterAmount
        {
            get { return waterAmount; }
            set { waterAmount = value; }
        }

        [EditorProperty(true, Description = "Wave amplitude", ToolTipText = "Set the wave amplitude")]
        [EditorNumberPadOptions(2, 0, 10, 0.1F)]
        public float WaveAmplitude
        {
            get { return waveAmplitude; }
            set { waveAmplitude = value; }
        }
        [EditorNumberPadOptions(2, 0, 1, 0.1F)]
        [EditorProperty(true, Description = "Wave frequency", ToolTipText = "Set the wave frequency")]
        public float WaveFrequency
        {
            get { return waveFrequency; }
            set { waveFrequency = value; }
        }

        /// <summary>
        /// The finalizer only drops references. The content manager that loaded the resources
        /// disposes them.
        /// </summary>
        ~Water()
        {
            _effect = null;
            _textureNormal = null;
            _textureEnv = null;
        }

        /// <summary>
        /// The references dropped here are loaded again by a later LoadContent call, because that
        /// method reloads whenever any of them is null.
        /// </summary>
        public override void OnRemovedFromManager(SynapseGaming.LightingSystem.Core.IManagerService manager)
        {
            base.OnRemovedFromManager(manager);

            // References are dropped only when the object leaves the object manager. Removal from
            // other managers keeps them. The content manager caches and shares them, so they are
            // not disposed here.
            if (manager.ManagerType == typeof(IObjectManager))
            {
                _effect = null;
                _textureNormal = null;
                _textureEnv = null;
            }
        }
        /// <summary>
        /// The base initialisation runs first so that the object is set up before the game state
        /// receives it. The cast requires Application.GameState to be a PlayGameState, and any
        /// other state type throws InvalidCastException here.
        /// </summary>
        protected override void Init(String name, Boolean infinitebounds)
        {
            base.Init(name, infinitebounds);

            UpdateType = UpdateType.Dynamic;
            Visibility = ObjectVisibility.RenderedAndCastShadows;
            ((PlayGameState)Application.GameState).PreLoad(this);
        }

        /// <summary>
        /// The update type and visibility are set again on every frame, so a value changed
        /// elsewhere lasts only until the next Update.
        /// </summary>
        public override void Update(GameTime gametime)
        {
            base.Update(gametime);
            UpdateType = UpdateType.Dynamic;
            Visibility = ObjectVisibility.RenderedAndCastShadows;

            // The flattening waits until a mesh is attached, because Update can run before any
            // mesh exists, and setup keeps it from running twice.
            if(!setup && RenderableMeshes.Count > 0)
            {
                // The read treats the buffer as VertexPositionNormalTextureBump data, with the
                // stride taken from the buffer's own declaration.
                VertexPositionNormalTextureBump[] data = new VertexPositionNormalTextureBump[RenderableMeshes[0].VertexCount];

                // The byte offset is VertexStreamOffset plus VertexBase times the stride, so for
                // example offset 0, VertexBase 100 and stride 48 start the read at byte 4800.
                RenderableMeshes[0].VertexBuffer.GetData(
                       RenderableMeshes[0].VertexStreamOffset + RenderableMeshes[0].VertexBase * RenderableMeshes[0].VertexBuffer.VertexDeclaration.VertexStride,
                       data, 0, RenderableMeshes[0].VertexCount, RenderableMeshes[0].VertexBuffer.VertexDeclaration.VertexStride);

                // Each vertex's X and Y are truncated toward zero and become the new X and Z, and
                // its old Z is dropped. For example (45.7, 12.3, 9) becomes (45, 0, 12) with
                // texture coordinates (1.5, 0.4).
                for (int i = 0; i < data.Length; i++)
                {
                    int posX = (int)data[i].Position.X;
                    int posZ = (int)data[i].Position.Y;
                    data[i].Position = new Vector3(posX, 0, posZ);

                    data[i].TextureCoordinate.X = posX / 30f;
                    data[i].TextureCoordinate.Y = posZ / 30f;
                }
                // Writing the mesh's vertices back in place changes the shared mesh data itself, so
                // setup must stay true for as long as this buffer is in use.
                RenderableMeshes[0].VertexBuffer.SetData(
                       RenderableMeshes[0].VertexStreamOffset + RenderableMeshes[0].VertexBase * RenderableMeshes[0].VertexBuffer.VertexDeclaration.VertexStride,
                       data, 0, data.Length, RenderableMeshes[0].VertexBuffer.VertexDeclaration.VertexStride);
                // This is set only after the write-back, so a failed GetData or SetData leaves it
                // false and the step is tried again on the next Update.
                setup = true;
            }
        }

        /// <summary>
        /// The whole method, state changes included, is skipped until LoadContent has supplied the
        /// effect and both textures.
        /// </summary>
        public override void RenderCustomPass(ISceneState scenestate)
        {
            if(_effect != null && _textureNormal != null && _textureEnv != null)
            {
                _effect.Parameters["normalMap"].SetValue(_textureNormal);
                _effect.Parameters["cubeMap"].SetValue(_textureEnv);

                // Total game time in seconds is the only value here that changes every frame on
                // its own, and it feeds the effect's animation.
                _effect.Parameters["time"].SetValue((float)scenestate.GameTime.TotalGameTime.TotalSeconds);
                // XNA uses row vectors, so World is applied first and then the combined
                // view-projection.
                _effect.Parameters["wvp"].SetValue(World * scenestate.ViewProjection);
                _effect.Parameters["world"].SetValue(World);
                _effect.Parameters["worldView"].SetValue(World * scenestate.View);
                // The inverse view matrix maps camera space back to world space, so its
                // translation row holds the camera's world position.
                _effect.Parameters["viewI"].SetValue(Matrix.Invert(scenestate.View));
                _effect.Parameters["sparkle"].SetValue(sparkle);
                _effect.Parameters["transparency"].SetValue(transparency);
                _effect.Parameters["bumpHeight"].SetValue(bumpHeight);
                _effect.Parameters["textureScale"].SetValue(new Vector2(textureScaleX, textureScaleY));
                _effect.Parameters["bumpSpeed"].SetValue(new Vector2(bumpSpeedX, bumpSpeedY));
                _effect.Parameters["fresnelBias"].SetValue(fresnelBias);
                _effect.Parameters["fresnelPower"].SetValue(fresnelPower);
                _effect.Parameters["hdrMultiplier"].SetValue(hdrMultiplier);
                _effect.Parameters["deepColor"].SetValue(new Vector4(deepWaterColor, 1));
                _effect.Parameters["shallowColor"].SetValue(new Vector4(shallowWaterColor, 1));
                _effect.Parameters["reflectionColor"].SetValue(new Vector4(reflectionColor, 1));
                _effect.Parameters["reflectionAmount"].SetValue(reflectionAmount);
                _effect.Parameters["waterAmount"].SetValue(waterAmount);
                _effect.Parameters["waveAmp"].SetValue(waveAmplitude);
                _effect.Parameters["waveFreq"].SetValue(waveFrequency);

                

                // Wrap addressing lets texture coordinates above 1, such as the 1.5 produced
                // during flattening, repeat the texture. The first eight sampler slots stay set
                // this way after the draw, unlike the rasterizer state.
                for (int i = 0; i < 8; i++)
                    Application.Graphics.GraphicsDevice.SamplerStates[i] = SamplerState.AnisotropicWrap;

                // The current rasterizer state is captured so that it can be restored after a
                // double-sided draw.
                var state = Application.Graphics.GraphicsDevice.RasterizerState;

                if (doubleSided)
                    Application.Graphics.GraphicsDevice.RasterizerState = RasterizerState.CullNone;

                // The whole buffers are bound, and the draw call selects the first mesh's range
                // through its base vertex and start index.
                Application.Graphics.GraphicsDevice.SetVertexBuffer(RenderableMeshes[0].VertexBuffer);
                Application.Graphics.GraphicsDevice.Indices = RenderableMeshes[0].IndexBuffer;

                // Every pass of the current technique draws the whole mesh, using the first mesh's
                // range of the vertex and index buffers set just above.
                for (Int32 i = 0; i < _effect.CurrentTechnique.Passes.Count; i++)
                {
                    _effect.CurrentTechnique.Passes[i].Apply();

                    // The indices are offset by VertexBase, with VertexCount vertices reachable
                    // from minimum index 0, and PrimitiveCount triangles are read from StartIndex.
                    Application.Graphics.GraphicsDevice.DrawIndexedPrimitives(
                        PrimitiveType.TriangleList, RenderableMeshes[0].VertexBase, 0,
                        RenderableMeshes[0].VertexCount, RenderableMeshes[0].StartIndex, RenderableMeshes[0].PrimitiveCount);
                }

                // The state is restored only when it was changed, which matches the condition
                // above.
                if (doubleSided)
                    Application.Graphics.GraphicsDevice.RasterizerState = state;
            }
        }

        /// <summary>
        /// Each key must match the one GetObjectData writes for the same field, since a saved value
        /// is looked up only under its key.
        /// </summary>
        public override void SetObjectData(SerializationInfo info, StreamingContext c)
        {
            base.SetObjectData(info, c);

            SerializationHelper.DeserializeField(ref doubleSided, info, "DoubleSided", true);
            SerializationHelper.DeserializeField(ref sparkle, info, "Sparkle", true);
            SerializationHelper.DeserializeField(ref transparency, info, "Transparency", true);
            SerializationHelper.DeserializeField(ref bumpHeight, info, "BumpHeight", true);
            SerializationHelper.DeserializeField(ref textureScaleX, info, "TextureScaleX", true);
            SerializationHelper.DeserializeField(ref textureScaleY, info, "TextureScaleY", true);
            SerializationHelper.DeserializeField(ref bumpSpeedX, info, "BumpSpeedX", true);
            SerializationHelper.DeserializeField(ref bumpSpeedY, info, "BumpSpeedY", true);
            SerializationHelper.DeserializeField(ref fresnelBias, info, "FresnelBias", true);
            SerializationHelper.DeserializeField(ref fresnelPower, info, "FresnelPower", true);
            SerializationHelper.DeserializeField(ref hdrMultiplier, info, "HDRMultiplier", true);
            SerializationHelper.DeserializeField(ref deepWaterColor, info, "DeepWaterColor", true);
            SerializationHelper.DeserializeField(ref shallowWaterColor, info, "ShallowWaterColor", true);
            SerializationHelper.DeserializeField(ref reflectionColor, info, "ReflectionColor", true);
            SerializationHelper.DeserializeField(ref reflectionAmount, info, "ReflectionAmount", true);
            SerializationHelper.DeserializeField(ref waterAmount, info, "WaterAmount", true);
            SerializationHelper.DeserializeField(ref waveAmplitude, info, "WaveAmplitude", true);
            SerializationHelper.DeserializeField(ref waveFrequency, info, "WaveFrequency", true);
        }
        /// <summary>
        /// The base data is written first and the 18 settings follow, under the keys SetObjectData
        /// reads.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext c)
        {
            base.GetObjectData(info, c);

            info.AddValue("DoubleSided", doubleSided);
            info.AddValue("Sparkle", sparkle);
            info.AddValue("Transparency", transparency);
            info.AddValue("BumpHeight", bumpHeight);
            info.AddValue("TextureScaleX", textureScaleX);
            info.AddValue("TextureScaleY", textureScaleY);
            info.AddValue("BumpSpeedX", bumpSpeedX);
            info.AddValue("BumpSpeedY", bumpSpeedY);
            info.AddValue("FresnelBias", fresnelBias);
            info.AddValue("FresnelPower", fresnelPower);
            info.AddValue("HDRMultiplier", hdrMultiplier);
            info.AddValue("DeepWaterColor", deepWaterColor);
            info.AddValue("ShallowWaterColor", shallowWaterColor);
            info.AddValue("ReflectionColor", reflectionColor);
            info.AddValue("ReflectionAmount", reflectionAmount);
            info.AddValue("WaterAmount", waterAmount);
            info.AddValue("WaveAmplitude", waveAmplitude);
            info.AddValue("WaveFrequency", waveFrequency);
        }

        /// <summary>
        /// If any one resource is missing, all three are loaded again. The cube map path comes from
        /// the current level, so level 3 gives "Textures/Level_3/cubeMapWater", and the cast
        /// requires the game state to be a PlayGameState.
        /// </summary>
        public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            if (_effect == null || _textureNormal == null || _textureEnv == null)
            {
                _effect = manager.Load<Effect>("Effects/XNAOcean");
                _textureNormal = manager.Load<Texture2D>("Textures/waves2");
                _textureEnv = manager.Load<TextureCube>("Textures/Level_" + ((PlayGameState)Application.GameState).Level + "/cubeMapWater");
            }
        }
        /// <summary>
        /// Nothing is released here, and the references are cleared only in OnRemovedFromManager.
        /// </summary>
        public void UnloadContent(IContentCatalogue catalogue)
        { }
    }
}
