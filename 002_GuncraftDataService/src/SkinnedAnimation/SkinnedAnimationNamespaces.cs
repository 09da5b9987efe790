// Callers also import these two spellings of the animation namespace; its types live in WeldaVo.GunCraft.SkinnedAnimation.
namespace SkinnedAnimation { }
namespace WeldaVo.Guncraft.SkinnedAnimation { }
