using GuncraftDataService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

/// <summary>
/// Interface containing requests and responses for game stat methods,
/// and an exception method.
/// </summary>
[ServiceContract]
public interface IGameStats
{
    /// <summary>
    /// Attempts to submit the specified game stats for the user with auth_token as authentication.
    /// </summary>
    /// <param name="auth_token">The authentication token for the user submitting the stats,
    /// obtained at sign-in.</param>
    /// <param name="game_stats">GameStatistics object filled in with the results of a single game.</param>
    /// <exception cref="DataServiceCustomException">
    ///     Is thrown if:
    /// <list type="bullet">
    ///     <item>the user's authentication doesn't check out</item>
    ///     <item>there is already a game with a mathcing ID in the databanase</item>
    /// </list>
    /// </exception>
    [OperationContract]
    [FaultContract(typeof(DataServiceCustomException), Action = "http://tempuri.org/IGameStats/SubmitGameStatsCustomExceptionFault", Name = "DataService.CustomException", Namespace = "http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    void SubmitGameStats(string auth_token, GameStatistics game_stats);

    /// <summary>
    /// Gets the statistics from a specified game.
    /// </summary>
    /// <param name="auth_token">The authentication token for the user requesting the statistics, obtained
    /// by logging in.</param>
    /// <param name="game_id">The ID of the game whose statistics are being requested.</param>
    /// <returns>A <see cref="GameStatistics"/> object containing only the game stats for
    /// the specified game.</returns>
    /// <exception cref="DataServiceCustomException">
    ///     Is thrown if:
    /// <list type="bullet">
    ///     <item>the user's authentication doesn't check out</item>
    ///     <item>the user didn't play the game whose ID they requested</item>
    ///     <item>the user is requesting more games than they are allowed</item>
    /// </list>
    /// </exception>
    [OperationContract]
    [FaultContract(typeof(DataServiceCustomException), Action = "http://tempuri.org/IGameStats/GetSpecificGameStatsCustomExceptionFault", Name = "DataService.CustomException", Namespace = "http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    GameStatistics GetSpecificGameStats(string auth_token, long game_id);

    /// <summary>
    /// Gets a page of game statistics for the user.
    /// </summary>
    /// <param name="auth_token">The authentication token for the user requesting the statistics, obtained
    /// by logging in.</param>
    /// <param name="page">The page number for the requested stats (0-indexed).</param>
    /// <returns>The game statistics on the requested page.</returns>
    /// <exception cref="DataServiceCustomException">
    ///     Is thrown if:
    /// <list type="bullet">
    ///     <item>the user's authentication doesn't check out</item>
    ///     <item>the user didn't play the game whose ID they requested</item>
    ///     <item>the user is requesting more games than they are allowed</item>
    /// </list>
    /// </exception>
    [OperationContract]
    [FaultContract(typeof(DataServiceCustomException), Action = "http://tempuri.org/IGameStats/GetGameStatsListCustomExceptionFault", Name = "DataService.CustomException", Namespace = "http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    GameStatistics[] GetGameStatsList(string auth_token, int page);

    /// <summary>
    /// Gets the total weapon amounts for all games the user has played in for each weapon.
    /// The key in the dictionary is the weapon ID.
    /// </summary>
    /// <param name="auth_token">The authentication token for the user requesting the statistics, obtained
    /// by logging in.</param>
    /// <returns>A dictionary of weapon totals filled out by all statistics the user has accumulated.</returns>
    /// <exception cref="DataServiceCustomException">
    ///     Is thrown if:
    /// <list type="bullet">
    ///     <item>the user's authentication doesn't check out</item>
    /// </list>
    /// </exception>
    [OperationContract]
    [FaultContract(typeof(DataServiceCustomException), Action = "http://tempuri.org/IGameStats/GetWeaponTotalsCustomExceptionFault", Name = "DataService.CustomException", Namespace = "http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    Dictionary<int,WeaponStatistics> GetWeaponTotals(string auth_token);

    /// <summary>
    /// Asks the server for an ID for a new game.
    /// </summary>
    /// <param name="auth_token">The auth token of the user making the request.</param>
    /// <returns>A long that contains the game id.</returns>
    /// <exception cref="DataServiceCustomException">
    ///     Is thrown if:
    /// <list type="bullet">
    ///     <item>the user's authentication doesn't check out</item>
    /// </list>
    /// </exception>
    [OperationContract]
    [FaultContract(typeof(DataServiceCustomException), Action = "http://tempuri.org/IGameStats/GetGameIDCustomExceptionFault", Name = "DataService.CustomException", Namespace = "http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    long GetGameID(string auth_token);

    /// <summary>
    /// Submits the settings info of a game.
    /// </summary>
    /// <param name="auth_token">The auth token of the user making the request.</param>
    /// <param name="game_info">The game info of a game.</param>
    /// <exception cref="DataServiceCustomException">
    ///     Is thrown if:
    /// <list type="bullet">
    ///     <item>the user's authentication doesn't check out</item>
    ///     <item>the server's auth_token was not listed as the host for game_id</item>
    /// </list>
    /// </exception>
    [OperationContract]
    [FaultContract(typeof(DataServiceCustomException), Action = "http://tempuri.org/IGameStats/SubmitGameSettingsCustomExceptionFault", Name = "DataService.CustomException", Namespace = "http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    void SubmitGameSettings(string auth_token, GameSettings game_info);

    /// <summary>
    /// Gets the list of game ids.
    /// </summary>
    /// <param name="auth_token">The auth token of the user making the request.</param>
    /// <returns>An array of game ids.</returns>
    /// <exception cref="DataServiceCustomException">
    ///     Is thrown if:
    /// <list type="bullet">
    ///     <item>the user's authentication doesn't check out</item>
    /// </list>
    /// </exception>
    [OperationContract]
    [FaultContract(typeof(DataServiceCustomException), Action = "http://tempuri.org/IGameStats/GetUserGameIDListCustomExceptionFault", Name = "DataService.CustomException", Namespace = "http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    long[] GetUserGameIDList(string auth_token);

    /// <summary>
    /// Get a list of all users that played in a certain game.
    /// </summary>
    /// <param name="auth_token">The authentication token of the user making the request.</param>
    /// <param name="game_id">The id of the game that the user wants a list of.</param>
    /// <returns>Returns the list of users.</returns>
    /// <exception cref="DataServiceCustomException">
    ///     Is thrown if:
    /// <list type="bullet">
    ///     <item>the user's authentication doesn't check out</item>
    /// </list>
    /// </exception>
    [OperationContract]
    [FaultContract(typeof(DataServiceCustomException), Action = "http://tempuri.org/IGameStats/GetListOfPlayersInGameCustomExceptionFault", Name = "DataService.CustomException", Namespace = "http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    string[] GetListOfPlayersInGame(string auth_token, int game_id);

    /// <summary>
    /// Get the aggregate player stats for a specific time scope.
    /// There are very large gaps in ranks because of ties.
    /// </summary>
    /// <param name="auth_token">The authentication token of the user</param>
    /// <param name="scope">the time scope (all time, current month, current week)</param>
    ///<param name="game_type">the game mode that leaderboards is being filled for</param>
    /// <param name="page_size">the size of the page</param>
    /// <param name="page_number">the page number, where 0 is the best players by rank</param>
    /// <returns>Returns the list of users.</returns>
    /// <exception cref="DataServiceCustomException">
    ///     Is thrown if:
    /// <list type="bullet">
    ///     <item>the user's authentication doesn't check out</item>
    /// </list>
    /// </exception>
    [OperationContract]
    [FaultContract(typeof(DataServiceCustomException), Action = "http://tempuri.org/IGameStats/GetPlayerLeaderboardsCustomExceptionFault", Name = "DataService.CustomException", Namespace = "http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    PlayerLeaderboardPage GetPlayerLeaderboards(string auth_token, PlayerLeaderboardRank.Scope scope,
                                                    PlayerLeaderboardRank.GameType game_type, int page_size,
                                                    int page_number);

    [OperationContract]
    [FaultContract(typeof(DataServiceCustomException), Action = "http://tempuri.org/IGameStats/GetWeaponLeaderboardsCustomExceptionFault", Name = "DataService.CustomException", Namespace = "http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    WeaponLeaderboardPage GetWeaponLeaderboards(string auth_token, int weapon_id,
                                                    WeaponLeaderboardRank.Scope scope,
                                                      int page_size, int page_number);

    /// <summary>
    /// Gets the totals for all time for a certain player.
    /// </summary>
    /// <param name="auth_token">The authentication token of the user making the request.</param>
    /// <returns>A <see cref="GameStatistics"/> object containing the statistics for all time.</returns>
    /// <exception cref="DataServiceCustomException">
    ///     Is thrown if:
    /// <list type="bullet">
    ///     <item>the user's authentication doesn't check out</item>
    /// </list>
    /// </exception>
    [OperationContract]
    [FaultContract(typeof(DataServiceCustomException), Action = "http://tempuri.org/IGameStats/GetPlayerTotalsCustomExceptionFault", Name = "DataService.CustomException", Namespace = "http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    GameStatistics GetPlayerTotals(string auth_token);

    /// <summary>
    /// Gets the ranks of players in the global Elo leaderboards that applies to them.
    /// </summary>
    /// <param name="auth_token">The authentication token of the user making the request.</param>
    /// <param name="usernames">The usernames of the players to obtain the ranks of</param>
    /// <returns>A <see cref="Dictionary{TKey, TValue}"/> object containing player_names=>rank 
    /// for each player who is rated</returns>
    /// <exception cref="DataServiceCustomException">
    ///     Is thrown if:
    /// <list type="bullet">
    ///     <item>the user's authentication doesn't check out</item>
    /// </list>
    /// </exception>
    [OperationContract]
    [FaultContract(typeof(DataServiceCustomException), Action = "http://tempuri.org/IGameStats/GetRanksForPlayersCustomExceptionFault", Name = "DataService.CustomException", Namespace = "http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    Dictionary<string, int> GetRanksForPlayers(string auth_token, string[] usernames);

    [OperationContract]
    [FaultContract(typeof(DataServiceCustomException), Action = "http://tempuri.org/IGameStats/UpdateRanksForPlayersCustomExceptionFault", Name = "DataService.CustomException", Namespace = "http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    void UpdateRanksForPlayers(string auth_token, Dictionary<string, int> player_ranks);
}
