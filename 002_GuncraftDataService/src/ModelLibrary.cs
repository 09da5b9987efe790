/*
 * Loads and holds the game's shared models and textures: character animation entries, block models
 * keyed by a byte id, item models in a ten-slot array, and several single models and textures.
 * Every asset name comes from ResourceStrings.ResolveString with a numeric id and is loaded
 * through GameContext.GetContent(). LoadContent must run before any field is read, because until
 * then all of them are null, including every slot of itemModels. Collections are built in locals
 * and stored only once they are filled, so a load that throws midway leaves Animations or
 * blockModels at their previous value, while fields assigned earlier keep what they got.
 */
using WeldaVo.GunCraft.SkinnedAnimation;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

internal sealed class ModelLibrary
{
    /// <summary>
    /// Twenty-seven entries, indexed 0 to 26, built by LoadContent.
    /// </summary>
    internal CharacterModel[] Animations;

    /// <summary>
    /// Holds 17 models under keys 0 to 10, 25, 26 and 42 to 45; any other key is absent, so the
    /// indexer throws KeyNotFoundException and TryGetValue is needed for ids outside that set.
    /// </summary>
    internal Dictionary<byte, Model> blockModels;

    internal Model primaryModel;

    internal Model secondaryModel;

    internal Texture2D blockTexture;

    internal Model auxModel;

    internal Texture2D overlayTexture;

    /// <summary>
    /// The array of ten slots is allocated with the object, but every slot stays null until
    /// LoadContent runs.
    /// </summary>
    internal Model[] itemModels = new Model[10];

    /// <summary>
    /// Static, so one array is shared by all instances, and LoadContent does not touch it.
    /// </summary>
    internal static char[] Letters = new char[]
    {
        'r',
        'p',
        'b',
        'a'
    };

    internal void LoadContent()
    {
        // Each Load call resolves its name first; an exception from either step propagates out of
        // LoadContent, since nothing here catches it.
        this.primaryModel = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474054533));
        // Each entry takes a resolved name, a flag, a Loop mode and a second name; in every entry
        // here the flag is true exactly when the second name is null, and Loop.Once appears only
        // alongside a second name.
        CharacterModel[] animations = new CharacterModel[27];
        animations[0] = new CharacterModel(ResourceStrings.ResolveString(474054554), false, Loop.Once, ResourceStrings.ResolveString(474054554));
        animations[1] = new CharacterModel(ResourceStrings.ResolveString(474054573), false, Loop.Once, ResourceStrings.ResolveString(474054573));
        animations[2] = new CharacterModel(ResourceStrings.ResolveString(474054576), false, Loop.Once, ResourceStrings.ResolveString(474054576));
        animations[3] = new CharacterModel(ResourceStrings.ResolveString(474054586), false, Loop.Once, ResourceStrings.ResolveString(474054586));
        animations[4] = new CharacterModel(ResourceStrings.ResolveString(474054479), false, Loop.Once, ResourceStrings.ResolveString(474054479));
        animations[5] = new CharacterModel(ResourceStrings.ResolveString(474054488), false, Loop.Once, ResourceStrings.ResolveString(474054488));
        animations[6] = new CharacterModel(ResourceStrings.ResolveString(474054504), false, Loop.Repeat, ResourceStrings.ResolveString(474054504));
        animations[7] = new CharacterModel(ResourceStrings.ResolveString(474054525), false, Loop.Repeat, ResourceStrings.ResolveString(474054525));
        animations[8] = new CharacterModel(ResourceStrings.ResolveString(474054408), false, Loop.Repeat, ResourceStrings.ResolveString(474054408));
        animations[9] = new CharacterModel(ResourceStrings.ResolveString(474054433), true, Loop.Repeat, null);
        animations[10] = new CharacterModel(ResourceStrings.ResolveString(474054461), true, Loop.Repeat, null);
        animations[11] = new CharacterModel(ResourceStrings.ResolveString(474054339), true, Loop.Repeat, null);
        animations[12] = new CharacterModel(ResourceStrings.ResolveString(474054353), false, Loop.Once, ResourceStrings.ResolveString(474054353));
        animations[13] = new CharacterModel(ResourceStrings.ResolveString(474054370), false, Loop.Repeat, ResourceStrings.ResolveString(474054370));
        animations[14] = new CharacterModel(ResourceStrings.ResolveString(474054384), false, Loop.Once, ResourceStrings.ResolveString(474054384));
        animations[15] = new CharacterModel(ResourceStrings.ResolveString(474054287), false, Loop.Repeat, ResourceStrings.ResolveString(474054287));
        animations[16] = new CharacterModel(ResourceStrings.ResolveString(474054298), true, Loop.Repeat, null);
        animations[17] = new CharacterModel(ResourceStrings.ResolveString(474054326), false, Loop.Repeat, ResourceStrings.ResolveString(474054326));
        animations[18] = new CharacterModel(ResourceStrings.ResolveString(474054213), true, Loop.Repeat, null);
        animations[19] = new CharacterModel(ResourceStrings.ResolveString(474054230), true, Loop.Repeat, null);
        // Entries 20 to 26 mix ids: 20 uses entry 0's id as its second name, 22 to 24 reuse the
        // first ids of entries 4 and 2 with the second ids of entries 14, 13 and 17, and 25 and 26
        // reuse entry 0's first id with new second ids.
        animations[20] = new CharacterModel(ResourceStrings.ResolveString(474054253), false, Loop.Repeat, ResourceStrings.ResolveString(474054554));
        animations[21] = new CharacterModel(ResourceStrings.ResolveString(474054150), false, Loop.Once, ResourceStrings.ResolveString(474054150));
        animations[22] = new CharacterModel(ResourceStrings.ResolveString(474054479), false, Loop.Once, ResourceStrings.ResolveString(474054384));
        animations[23] = new CharacterModel(ResourceStrings.ResolveString(474054576), false, Loop.Repeat, ResourceStrings.ResolveString(474054370));
        animations[24] = new CharacterModel(ResourceStrings.ResolveString(474054576), false, Loop.Repeat, ResourceStrings.ResolveString(474054326));
        animations[25] = new CharacterModel(ResourceStrings.ResolveString(474054554), false, Loop.Repeat, ResourceStrings.ResolveString(474054163));
        animations[26] = new CharacterModel(ResourceStrings.ResolveString(474054554), false, Loop.Repeat, ResourceStrings.ResolveString(474054178));
        // Stored only after all 27 entries are built.
        this.Animations = animations;
        // Dictionary.Add throws ArgumentException on a repeated key, so each id may appear only
        // once in this block.
        Dictionary<byte, Model> models = new Dictionary<byte, Model>();
        models.Add(0, GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474054193)));
        models.Add(1, GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474053084)));
        models.Add(2, GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474053110)));
        models.Add(3, GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474053012)));
        models.Add(4, GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474053033)));
        models.Add(5, GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474052930)));
        models.Add(6, GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474052963)));
        models.Add(7, GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474052868)));
        models.Add(8, GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474052888)));
        models.Add(9, GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474052915)));
        models.Add(10, GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474052822)));
        // Keys jump from 10 to 25 and then to 42, so ids in the gaps have no model.
        models.Add(25, GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474052842)));
        models.Add(26, GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474052750)));
        models.Add(42, GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474040251)));
        models.Add(43, GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474040153)));
        models.Add(44, GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474040187)));
        models.Add(45, GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474040092)));
        this.blockModels = models;
        this.secondaryModel = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474052771));
        // Slots are filled out of order, but every index from 0 to 9 ends up set.
        this.itemModels[0] = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474052795));
        this.itemModels[1] = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474052703));
        // Slots 7 and 9 load the same resource id, as do slots 2 and 4 and slots 6 and 8.
        this.itemModels[7] = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474052723));
        this.itemModels[9] = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474052723));
        this.itemModels[3] = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474052631));
        this.itemModels[5] = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474052657));
        this.itemModels[2] = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474053587));
        this.itemModels[4] = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474053587));
        this.itemModels[6] = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474053619));
        this.itemModels[8] = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474053619));
        // None of these last loads reads a field set earlier in the method.
        this.blockTexture = GameContext.GetContent().Load<Texture2D>(ResourceStrings.ResolveString(474053520));
        this.auxModel = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474053560));
        this.overlayTexture = GameContext.GetContent().Load<Texture2D>(ResourceStrings.ResolveString(474053469));
    }
}
