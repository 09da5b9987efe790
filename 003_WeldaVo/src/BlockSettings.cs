/*
 * Holds the rotation, facing, variant and light bytes and three block types for one placement.
 * Each value has a get/set pair that stores whatever it is given, with no range or consistency
 * checks.
 */
using WeldaVo.Guncraft.model;

/// <summary>
/// Contains the settings of a block placement.
/// </summary>
internal sealed class BlockSettings
{
	private byte rotation;
	private byte facing;
	private byte variant;
	private byte light;
	/// <summary>
	/// The primary, secondary and tertiary types stay at BlockType's default until set, and nothing
	/// here ties them to each other.
	/// </summary>
	private BlockType primaryBlockType;
	private BlockType secondaryBlockType;
	private BlockType tertiaryBlockType;

	internal BlockSettings()
	{
	}

	internal byte GetRotation()
	{
		return rotation;
	}

	internal void SetRotation(byte a)
	{
		rotation = a;
	}

	internal byte GetFacing()
	{
		return facing;
	}

	internal void SetFacing(byte b)
	{
		facing = b;
	}

	internal byte GetVariant()
	{
		return variant;
	}

	internal void SetVariant(byte c)
	{
		variant = c;
	}

	internal byte GetLight()
	{
		return light;
	}

	internal void SetLight(byte d)
	{
		light = d;
	}

	internal BlockType GetPrimaryBlockType()
	{
		return primaryBlockType;
	}

	internal void SetPrimaryBlockType(BlockType a)
	{
		primaryBlockType = a;
	}

	internal BlockType GetSecondaryBlockType()
	{
		return secondaryBlockType;
	}

	internal void SetSecondaryBlockType(BlockType b)
	{
		secondaryBlockType = b;
	}

	internal BlockType GetTertiaryBlockType()
	{
		return tertiaryBlockType;
	}

	internal void SetTertiaryBlockType(BlockType c)
	{
		tertiaryBlockType = c;
	}
}
