// Copy A's GamePhase (RoundController.phase) is copy B's ServerGameState (ServerGame.State): one enum for both copies.
global using GamePhase = WeldaVo.Guncraft.ServerGameState;
