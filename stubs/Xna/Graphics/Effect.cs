// Part of the stand-in for the XNA Framework 4: effects that keep their parameters and apply nothing.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public sealed class EffectParameter
    {
        internal EffectParameter(string name) { Name = name; }

        public string Name { get; private set; }
        internal object Value { get; private set; }

        // One element per item of the array last set (none before an array is set).
        public EffectParameterCollection Elements
        {
            get
            {
                EffectParameterCollection elements = new EffectParameterCollection();
                Array array = Value as Array;
                if (array != null)
                    for (int i = 0; i < array.Length; i++) elements.Add(new EffectParameter(Name + "[" + i + "]"));
                return elements;
            }
        }

        public void SetValue(bool value) { Value = value; }
        public void SetValue(int value) { Value = value; }
        public void SetValue(float value) { Value = value; }
        public void SetValue(float[] value) { Value = value; }
        public void SetValue(Vector2 value) { Value = value; }
        public void SetValue(Vector2[] value) { Value = value; }
        public void SetValue(Vector3 value) { Value = value; }
        public void SetValue(Vector3[] value) { Value = value; }
        public void SetValue(Vector4 value) { Value = value; }
        public void SetValue(Vector4[] value) { Value = value; }
        public void SetValue(Matrix value) { Value = value; }
        public void SetValue(Matrix[] value) { Value = value; }
        public void SetValue(Quaternion value) { Value = value; }
        public void SetValue(Texture value) { Value = value; }
        public void SetValue(string value) { Value = value; }
    }

    // A parameter asked for by name is made on first use, so every name the code sets is kept.
    public sealed class EffectParameterCollection : IEnumerable<EffectParameter>
    {
        readonly List<EffectParameter> parameters = new List<EffectParameter>();

        internal void Add(EffectParameter parameter) { parameters.Add(parameter); }

        public int Count { get { return parameters.Count; } }
        public EffectParameter this[int index] { get { return parameters[index]; } }

        public EffectParameter this[string name]
        {
            get
            {
                foreach (EffectParameter p in parameters)
                    if (p.Name == name) return p;
                EffectParameter created = new EffectParameter(name);
                parameters.Add(created);
                return created;
            }
        }

        public IEnumerator<EffectParameter> GetEnumerator() { return parameters.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public sealed class EffectPass
    {
        internal EffectPass(string name) { Name = name; }

        public string Name { get; private set; }
        public void Apply() { }
    }

    public sealed class EffectPassCollection : IEnumerable<EffectPass>
    {
        readonly List<EffectPass> passes = new List<EffectPass> { new EffectPass("P0") };

        public int Count { get { return passes.Count; } }
        public EffectPass this[int index] { get { return passes[index]; } }
        public List<EffectPass>.Enumerator GetEnumerator() { return passes.GetEnumerator(); }
        IEnumerator<EffectPass> IEnumerable<EffectPass>.GetEnumerator() { return passes.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return passes.GetEnumerator(); }
    }

    public sealed class EffectTechnique
    {
        readonly EffectPassCollection passes = new EffectPassCollection();

        internal EffectTechnique(string name) { Name = name; }

        public string Name { get; private set; }
        public EffectPassCollection Passes { get { return passes; } }
    }

    public class Effect : GraphicsResource
    {
        readonly EffectParameterCollection parameters = new EffectParameterCollection();

        internal Effect(GraphicsDevice graphicsDevice)
        {
            GraphicsDevice = graphicsDevice;
            CurrentTechnique = new EffectTechnique("T0");
        }

        public EffectParameterCollection Parameters { get { return parameters; } }
        public EffectTechnique CurrentTechnique { get; set; }
    }

    public sealed class DirectionalLight
    {
        public DirectionalLight() { Direction = Vector3.Down; DiffuseColor = Vector3.One; }

        public Vector3 DiffuseColor { get; set; }
        public Vector3 Direction { get; set; }
        public Vector3 SpecularColor { get; set; }
        public bool Enabled { get; set; }
    }

    public class BasicEffect : Effect
    {
        public BasicEffect(GraphicsDevice device) : base(device)
        {
            World = View = Projection = Matrix.Identity;
            DiffuseColor = Vector3.One;
            Alpha = 1f;
            FogEnd = 1f;
            DirectionalLight0 = new DirectionalLight();
            DirectionalLight1 = new DirectionalLight();
        }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        public Texture2D Texture { get; set; }
        public bool TextureEnabled { get; set; }
        public bool VertexColorEnabled { get; set; }
        public bool LightingEnabled { get; set; }
        public bool PreferPerPixelLighting { get; set; }
        public float Alpha { get; set; }
        public Vector3 DiffuseColor { get; set; }
        public Vector3 AmbientLightColor { get; set; }
        public Vector3 EmissiveColor { get; set; }
        public Vector3 SpecularColor { get; set; }
        public float SpecularPower { get; set; }
        public bool FogEnabled { get; set; }
        public float FogStart { get; set; }
        public float FogEnd { get; set; }
        public DirectionalLight DirectionalLight0 { get; private set; }
        public DirectionalLight DirectionalLight1 { get; private set; }

        public void EnableDefaultLighting()
        {
            LightingEnabled = true;
            DirectionalLight0.Enabled = DirectionalLight1.Enabled = true;
        }
    }

    public class SkinnedEffect : Effect
    {
        const int MaxBones = 72;
        readonly Matrix[] bones = new Matrix[MaxBones];

        public SkinnedEffect(GraphicsDevice device) : base(device)
        {
            World = View = Projection = Matrix.Identity;
            for (int i = 0; i < MaxBones; i++) bones[i] = Matrix.Identity;
            DiffuseColor = Vector3.One;
            SpecularColor = Vector3.One;
            SpecularPower = 16f;
            Alpha = 1f;
            DirectionalLight0 = new DirectionalLight();
            DirectionalLight1 = new DirectionalLight();
        }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        public Texture2D Texture { get; set; }
        public bool PreferPerPixelLighting { get; set; }
        public float Alpha { get; set; }
        public Vector3 DiffuseColor { get; set; }
        public Vector3 AmbientLightColor { get; set; }
        public Vector3 EmissiveColor { get; set; }
        public Vector3 SpecularColor { get; set; }
        public float SpecularPower { get; set; }
        public DirectionalLight DirectionalLight0 { get; private set; }
        public DirectionalLight DirectionalLight1 { get; private set; }

        public void EnableDefaultLighting()
        {
            DirectionalLight0.Enabled = DirectionalLight1.Enabled = true;
        }

        public void SetBoneTransforms(Matrix[] boneTransforms) { Array.Copy(boneTransforms, bones, boneTransforms.Length); }
    }
}
