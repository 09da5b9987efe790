namespace GuncraftDataService {
    using System.Diagnostics;
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService", Name="GameSettings")]
    public class GameSettings : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private long game_idField;
        
        private float game_lengthField;
        
        private GuncraftDataService.GameSettings.GameType game_typeField;
        
        private long host_idField;
        
        private string map_nameField;
        
        private System.DateTime submit_dateField;
        
        private string winning_teamField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long game_id {
            get {
                return this.game_idField;
            }
            set {
                this.game_idField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public float game_length {
            get {
                return this.game_lengthField;
            }
            set {
                this.game_lengthField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public GuncraftDataService.GameSettings.GameType game_type {
            get {
                return this.game_typeField;
            }
            set {
                this.game_typeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long host_id {
            get {
                return this.host_idField;
            }
            set {
                this.host_idField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string map_name {
            get {
                return this.map_nameField;
            }
            set {
                this.map_nameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime submit_date {
            get {
                return this.submit_dateField;
            }
            set {
                this.submit_dateField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string winning_team {
            get {
                return this.winning_teamField;
            }
            set {
                this.winning_teamField = value;
            }
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService", Name="GameSettings.GameType")]
        public enum GameType : int {
            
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
    }
}
