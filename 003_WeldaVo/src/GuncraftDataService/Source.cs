#pragma warning disable 1591

namespace GuncraftDataService {
    using System.Diagnostics.CodeAnalysis;
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.Xml.Schema;
    using System.Runtime.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService", Name="ClanInfo")]
    public class ClanInfo : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string clan_nameField;
        
        private ClanPrivacy clan_privacyField;
        
        private string clan_tagField;
        
        private long member_countField;
        
        private string presidentField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string clan_name {
            get {
                return this.clan_nameField;
            }
            set {
                this.clan_nameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ClanPrivacy clan_privacy {
            get {
                return this.clan_privacyField;
            }
            set {
                this.clan_privacyField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string clan_tag {
            get {
                return this.clan_tagField;
            }
            set {
                this.clan_tagField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long member_count {
            get {
                return this.member_countField;
            }
            set {
                this.member_countField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string president {
            get {
                return this.presidentField;
            }
            set {
                this.presidentField = value;
            }
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService", Name="ClanInfo.ClanPrivacy")]
        public enum ClanPrivacy {

            [System.Runtime.Serialization.EnumMemberAttribute()]
            Public = 0,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            InviteOnly = 1,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            ApplicationsAccepted = 2,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            Private = 3,
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService", Name="ClanListPage")]
    public class ClanListPage : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private ClanInfo[] clansField;
        
        private bool next_pageField;
        
        private int page_numberField;
        
        private int page_sizeField;
        
        private bool prev_pageField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ClanInfo[] clans {
            get {
                return this.clansField;
            }
            set {
                this.clansField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool next_page {
            get {
                return this.next_pageField;
            }
            set {
                this.next_pageField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int page_number {
            get {
                return this.page_numberField;
            }
            set {
                this.page_numberField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int page_size {
            get {
                return this.page_sizeField;
            }
            set {
                this.page_sizeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool prev_page {
            get {
                return this.prev_pageField;
            }
            set {
                this.prev_pageField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService", Name="ClanMember")]
    public class ClanMember : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private ClanAdminLevel admin_levelField;
        
        private string join_infoField;
        
        private OnlineStatus online_statusField;
        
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
        public ClanAdminLevel admin_level {
            get {
                return this.admin_levelField;
            }
            set {
                this.admin_levelField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string join_info {
            get {
                return this.join_infoField;
            }
            set {
                this.join_infoField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public OnlineStatus online_status {
            get {
                return this.online_statusField;
            }
            set {
                this.online_statusField = value;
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
        [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService", Name="ClanMember.ClanAdminLevel")]
        public enum ClanAdminLevel {

            [System.Runtime.Serialization.EnumMemberAttribute()]
            Private = 0,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            Specialist = 1,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            Sergeant = 2,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            Lieutenant = 3,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            Colonel = 4,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            General = 5,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            President = 6,
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService", Name="ClanMember.OnlineStatus")]
        public enum OnlineStatus {

            [System.Runtime.Serialization.EnumMemberAttribute()]
            Offline = 0,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            InMenu = 1,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            InGame = 2,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            InGameLobby = 3,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            InMainLobby = 4,
        }
    }
}
#pragma warning restore 1591
