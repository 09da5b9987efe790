namespace GuncraftDataService
{
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Runtime.Serialization;

    [DataContract(Name="ClanMember", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService"), GeneratedCode("System.Runtime.Serialization", "4.0.0.0"), DebuggerStepThrough]
    public class ClanMember : IExtensibleDataObject
    {
        [NonSerialized]
        private ExtensionDataObject extensionDataField;
        [OptionalField]
        private ClanAdminLevel admin_levelField;
        [OptionalField]
        private string join_infoField;
        [OptionalField]
        private OnlineStatus online_statusField;
        [OptionalField]
        private string user_nameField;

        public ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }

        [DataMember]
        public ClanAdminLevel admin_level
        {
            get
            {
                return this.admin_levelField;
            }
            set
            {
                this.admin_levelField = value;
            }
        }

        [DataMember]
        public string join_info
        {
            get
            {
                return this.join_infoField;
            }
            set
            {
                this.join_infoField = value;
            }
        }

        [DataMember]
        public OnlineStatus online_status
        {
            get
            {
                return this.online_statusField;
            }
            set
            {
                this.online_statusField = value;
            }
        }

        [DataMember]
        public string user_name
        {
            get
            {
                return this.user_nameField;
            }
            set
            {
                this.user_nameField = value;
            }
        }

        [GeneratedCode("System.Runtime.Serialization", "4.0.0.0"), DataContract(Name="ClanMember.ClanAdminLevel", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
        public enum ClanAdminLevel
        {
            [EnumMember]
            Private,
            [EnumMember]
            Specialist,
            [EnumMember]
            Sergeant,
            [EnumMember]
            Lieutenant,
            [EnumMember]
            Colonel,
            [EnumMember]
            General,
            [EnumMember]
            President
        }

        [GeneratedCode("System.Runtime.Serialization", "4.0.0.0"), DataContract(Name="ClanMember.OnlineStatus", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
        public enum OnlineStatus
        {
            [EnumMember]
            Offline,
            [EnumMember]
            InMenu,
            [EnumMember]
            InGame,
            [EnumMember]
            InGameLobby,
            [EnumMember]
            InMainLobby
        }
    }
}
