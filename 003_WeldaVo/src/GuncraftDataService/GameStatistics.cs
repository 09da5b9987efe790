namespace GuncraftDataService {
    using System.Runtime.Serialization;
    using System;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="GameStatistics", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    public class GameStatistics : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private int blocks_builtField;
        
        private int blocks_destroyedField;
        
        private int capturesField;
        
        private int deathsField;
        
        private float distanceField;
        
        private int freezesField;
        
        private System.DateTime game_dateField;
        
        private long game_idField;
        
        private int game_typeField;
        
        private int killsField;
        
        private int max_waveField;
        
        private int onslaught_playersField;
        
        private int scoreField;
        
        private int siege_blocks_builtField;
        
        private int siege_blocks_destroyedField;
        
        private int siege_sectionsField;
        
        private float time_playedField;
        
        private WeaponStatistics[] weapon_statsField;
        
        private int winsField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int blocks_built {
            get {
                return this.blocks_builtField;
            }
            set {
                this.blocks_builtField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int blocks_destroyed {
            get {
                return this.blocks_destroyedField;
            }
            set {
                this.blocks_destroyedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int captures {
            get {
                return this.capturesField;
            }
            set {
                this.capturesField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int deaths {
            get {
                return this.deathsField;
            }
            set {
                this.deathsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public float distance {
            get {
                return this.distanceField;
            }
            set {
                this.distanceField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int freezes {
            get {
                return this.freezesField;
            }
            set {
                this.freezesField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime game_date {
            get {
                return this.game_dateField;
            }
            set {
                this.game_dateField = value;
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
        public int game_type {
            get {
                return this.game_typeField;
            }
            set {
                this.game_typeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int kills {
            get {
                return this.killsField;
            }
            set {
                this.killsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int max_wave {
            get {
                return this.max_waveField;
            }
            set {
                this.max_waveField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int onslaught_players {
            get {
                return this.onslaught_playersField;
            }
            set {
                this.onslaught_playersField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int score {
            get {
                return this.scoreField;
            }
            set {
                this.scoreField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int siege_blocks_built {
            get {
                return this.siege_blocks_builtField;
            }
            set {
                this.siege_blocks_builtField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int siege_blocks_destroyed {
            get {
                return this.siege_blocks_destroyedField;
            }
            set {
                this.siege_blocks_destroyedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int siege_sections {
            get {
                return this.siege_sectionsField;
            }
            set {
                this.siege_sectionsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public float time_played {
            get {
                return this.time_playedField;
            }
            set {
                this.time_playedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public WeaponStatistics[] weapon_stats {
            get {
                return this.weapon_statsField;
            }
            set {
                this.weapon_statsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int wins {
            get {
                return this.winsField;
            }
            set {
                this.winsField = value;
            }
        }
    }
}
