namespace GuncraftDataService {
    using System.Runtime.Serialization;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PlayerLeaderboardRank", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    public partial class PlayerLeaderboardRank : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private int player_rankField;

        private GuncraftDataService.GameStatistics player_statsField;

        private long rankField;

        private string user_nameField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int player_rank {
            get {
                return this.player_rankField;
            }
            set {
                this.player_rankField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public GuncraftDataService.GameStatistics player_stats {
            get {
                return this.player_statsField;
            }
            set {
                this.player_statsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long rank {
            get {
                return this.rankField;
            }
            set {
                this.rankField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string user_name {
            get {
                return this.user_nameField;
            }
            set {
                this.user_nameField = value;
            }
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="PlayerLeaderboardRank.GameType", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
        public enum GameType : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Summary = -1,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            DeathMatch = 0,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            TeamDeathMatch = 1,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            CaptureTheFlag = 2,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            CaptureAndHold = 3,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            SiegeMode = 4,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            LavaSurvival = 5,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Onslaught = 6,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Spleef = 7,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            FreeBuild = 8,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Race = 9,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            HideAndACeek = 10,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            MeteorSurvival = 11,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Max = 12,
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="PlayerLeaderboardRank.Scope", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
        public enum Scope : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Top = 0,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Friends = 1,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Clan = 2,
        }
    }
}
