namespace GuncraftDataService {
    using System.Runtime.Serialization;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="WeaponLeaderboardRank", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    public partial class WeaponLeaderboardRank : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private long rankField;

        private string user_nameField;

        private GuncraftDataService.WeaponStatistics weapon_statsField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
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
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public GuncraftDataService.WeaponStatistics weapon_stats {
            get {
                return this.weapon_statsField;
            }
            set {
                this.weapon_statsField = value;
            }
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="WeaponLeaderboardRank.Scope", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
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
