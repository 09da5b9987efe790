// Copy A's Equipment (a player's race team, sent after the team byte) is copy B's model.RaceTeam: one enum for both copies.
global using Equipment = WeldaVo.Guncraft.model.RaceTeam;
