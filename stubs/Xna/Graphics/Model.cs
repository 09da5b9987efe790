// Part of the stand-in for the XNA Framework 4: models (bones, meshes, parts); a loaded placeholder model is empty.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Graphics
{
    public sealed class ModelBone
    {
        public string Name { get; set; }
        public int Index { get; internal set; }
        public Matrix Transform { get; set; }
        public ModelBone Parent { get; internal set; }
    }

    public sealed class ModelBoneCollection : ReadOnlyCollection<ModelBone>
    {
        internal ModelBoneCollection(IList<ModelBone> bones) : base(bones) { }

        public ModelBone this[string boneName]
        {
            get
            {
                foreach (ModelBone bone in this)
                    if (bone.Name == boneName) return bone;
                throw new KeyNotFoundException(boneName);
            }
        }
    }

    public sealed class ModelMeshPart
    {
        public VertexBuffer VertexBuffer { get; set; }
        public IndexBuffer IndexBuffer { get; set; }
        public int PrimitiveCount { get; set; }
        public int NumVertices { get; set; }
        public int StartIndex { get; set; }
        public Effect Effect { get; set; }
        public object Tag { get; set; }
    }

    public sealed class ModelMeshPartCollection : ReadOnlyCollection<ModelMeshPart>
    {
        internal ModelMeshPartCollection(IList<ModelMeshPart> parts) : base(parts) { }
    }

    public sealed class ModelEffectCollection : ReadOnlyCollection<Effect>
    {
        internal ModelEffectCollection(IList<Effect> effects) : base(effects) { }
    }

    public sealed class ModelMesh
    {
        readonly ModelMeshPartCollection meshParts;

        internal ModelMesh(string name, BoundingSphere boundingSphere, IList<ModelMeshPart> parts)
        {
            Name = name;
            BoundingSphere = boundingSphere;
            meshParts = new ModelMeshPartCollection(parts);
        }

        public string Name { get; private set; }
        public BoundingSphere BoundingSphere { get; private set; }
        public ModelMeshPartCollection MeshParts { get { return meshParts; } }
        public object Tag { get; set; }

        // The effects of the parts, in part order.
        public ModelEffectCollection Effects
        {
            get
            {
                List<Effect> effects = new List<Effect>();
                foreach (ModelMeshPart part in meshParts)
                    if (part.Effect != null && !effects.Contains(part.Effect)) effects.Add(part.Effect);
                return new ModelEffectCollection(effects);
            }
        }

        public void Draw() { }
    }

    public sealed class ModelMeshCollection : ReadOnlyCollection<ModelMesh>
    {
        internal ModelMeshCollection(IList<ModelMesh> meshes) : base(meshes) { }

        public ModelMesh this[string meshName]
        {
            get
            {
                foreach (ModelMesh mesh in this)
                    if (mesh.Name == meshName) return mesh;
                throw new KeyNotFoundException(meshName);
            }
        }
    }

    public sealed class Model
    {
        readonly ModelBoneCollection bones;
        readonly ModelMeshCollection meshes;

        internal Model() : this(new List<ModelBone>(), new List<ModelMesh>()) { }

        public Model(GraphicsDevice graphicsDevice, List<ModelBone> bones, List<ModelMesh> meshes) : this(bones, meshes) { }

        internal Model(List<ModelBone> bones, List<ModelMesh> meshes)
        {
            for (int i = 0; i < bones.Count; i++) bones[i].Index = i;
            this.bones = new ModelBoneCollection(bones);
            this.meshes = new ModelMeshCollection(meshes);
        }

        public ModelBoneCollection Bones { get { return bones; } }
        public ModelMeshCollection Meshes { get { return meshes; } }
        public object Tag { get; set; }

        public void CopyBoneTransformsTo(Matrix[] destinationBoneTransforms)
        {
            for (int i = 0; i < bones.Count; i++) destinationBoneTransforms[i] = bones[i].Transform;
        }

        // Each bone's transform times its parents' (parents precede children).
        public void CopyAbsoluteBoneTransformsTo(Matrix[] destinationBoneTransforms)
        {
            for (int i = 0; i < bones.Count; i++)
            {
                ModelBone bone = bones[i];
                destinationBoneTransforms[i] = bone.Parent == null
                    ? bone.Transform
                    : bone.Transform * destinationBoneTransforms[bone.Parent.Index];
            }
        }
    }
}
