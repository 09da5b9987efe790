// Copy A's block coordinate BlockPos is copy B's Vector3uint: one struct for both copies (Chunk serves both).
global using BlockPos = WeldaVo.Guncraft.Vector3uint;
