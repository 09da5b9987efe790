namespace GuncraftDataService {
    using System.Runtime.Serialization;

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService", Name="PlayerLeaderboardRank")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public class PlayerLeaderboardRank : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private int player_rankField;
        
        private GameStatistics player_statsField;
        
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
        public GameStatistics player_stats {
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
        [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService", Name="PlayerLeaderboardRank.GameType")]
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
            Max = 9,
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService", Name="PlayerLeaderboardRank.Scope")]
        public enum Scope : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Top = 0,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Friends = 1,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Clan = 2,
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService", Name="RegistrationInfo")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public class RegistrationInfo : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string email_addressField;
        
        private string game_keyField;
        
        private string user_nameField;
        
        private byte[] user_passwordField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string email_address {
            get {
                return this.email_addressField;
            }
            set {
                this.email_addressField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string game_key {
            get {
                return this.game_keyField;
            }
            set {
                this.game_keyField = value;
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
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] user_password {
            get {
                return this.user_passwordField;
            }
            set {
                this.user_passwordField = value;
            }
        }
    }
}
