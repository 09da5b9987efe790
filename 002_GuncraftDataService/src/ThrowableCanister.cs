/// <summary>The gunk, smoke and glue canisters: they tumble in flight like the frag grenade and have a pool of their own.</summary>
internal sealed class ThrowableCanister : SpinningModel
{
}
