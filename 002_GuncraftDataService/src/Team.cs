// The teams are the server's WeldaVo.Guncraft.model.Team (XYZ_Solo 0, XYZ_Red 1, XYZ_Blue 2, XYZ_Spectator 3): one name for every client file.
global using Team = WeldaVo.Guncraft.model.Team;
