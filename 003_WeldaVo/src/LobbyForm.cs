/*
 * Runs a Windows Forms lobby that configures, starts and supervises one hosted game server. The
 * constructor and FormLoaded load shared state, mirror the approved and flagged name collections
 * into list boxes, fill the game mode and world lists, and restore the last settings from a
 * line-based file that saveSettingsFile rewrites on closing. The host button filters the game
 * name, authenticates with the remote service for internet games, creates a GameServer and enables
 * a one-second timer. Each tick syncs the player list and, in the lobby phase with enough players,
 * counts command_timer down, broadcasting chat, reshuffling mode and map, and finally starting a
 * match. shuffleMapType and setup_server_settings share currentGameType, currentMapHash and
 * currentMapName, and both need server_obj to exist first.
 */
#region Using Statements
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.ServiceModel;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Text;
using GuncraftDataService;
using WeldaVo.Guncraft;
#endregion

/// <summary>
/// Most handlers work on the single GameServer held in server_obj, which is only created inside
/// HostServer, so code that runs before hosting must check it for null.
/// </summary>
public sealed class LobbyForm : Form
{
    #region Controls
    private IContainer components;
    private Label game_name_label;
    private TextBox game_name;
    private Label game_pw_label;
    private TextBox game_pw;
    private CheckBox local_game_choice;
    private TextBox failsafe_user_t;
    private TextBox failsafe_password;
    private Label failsafe_user_label;
    private Label failsafe_password_label;
    private GroupBox game_settings_group;
    private GroupBox host_settings_group;
    private Label host_status_label;
    private Button host_game_button;
    private ListBox player_status;
    private Timer server_check_timer;
    private Label players_required_label;
    private NumericUpDown dm_player_count;
    private Label worldCurrentlyBeingPlayed;
    private Label current_set_label;
    private Label min_players_label;
    private Label local_game_label;
    private GroupBox players_group;
    private ListBox avaliable_game_types;
    private ListBox worlds_choice;
    private NumericUpDown dm_cpu_count;
    private Label headshots_label;
    private Label ctf_label;
    private Label tdm_label;
    private Label dm_label;
    private CheckBox sm_headshots;
    private CheckBox ctf_headshots;
    private NumericUpDown ctf_player_count;
    private CheckBox tdm_headshots;
    private NumericUpDown tdm_player_count;
    private Button close_server_button;
    private NumericUpDown game_player_count;
    private GroupBox accounts_group;
    private Button remove_selected;
    private Button remove_allowed_profile;
    private TextBox block_address;
    private ListBox allowed_profile;
    private TextBox block_account;
    private Label banned_label;
    private Label allowed_label;
    private ListBox banned_ip;
    private CheckBox dm_allow_scopes;
    private CheckBox dm_third_person;
    private CheckBox ctf_third_person;
    private CheckBox tdm_third_person;
    private Label third_person_label;
    private CheckBox ctf_allow_scopes;
    private CheckBox tdm_allow_scopes;
    private Label scopes_label;
    private Button add_allowed_button;
    private Button add_banned_button;
    private Button ban_player_button;
    private Button admin_player_button;
    private CheckBox ls_third_person;
    private CheckBox ls_allow_scopes;
    private Label ls_label;
    private Label player_count_label;
    private NumericUpDown player_count;
    private ComboBox server_host_ip_choice;
    private Label port_label;
    private Button unused_button;
    private NumericUpDown ls_player_count;
    private CheckBox spleef_third_person;
    private Label spleef_label;
    private NumericUpDown spleef_player_count;
    private CheckBox sm_third_person;
    private Label sm_label;
    private NumericUpDown sm_player_count;
    private Label o_label;
    private CheckBox o_third_person;
    private NumericUpDown o_time_limit;
    private NumericUpDown sm_time_limit;
    private NumericUpDown ctf_time_limit;
    private Label time_limit_label;
    private NumericUpDown spleef_cpu_count;
    private NumericUpDown ctf_cpu_count;
    private NumericUpDown tdm_cpu_count;
    private Label cpu_count_label;
    private CheckBox allow_gunblade_PC;
    private Label meteor_label;
    private CheckBox meteor_third_person;
    private NumericUpDown meteor_survival_player_count;
    #endregion Controls

    #region Ctor

    /// <summary>
    /// Shared Random that shuffleMapType uses to pick the starting mode and map indices; being
    /// static, every instance of the form draws from one sequence.
    /// </summary>
    private static readonly Random derp = new Random();
    /// <summary>
    /// Countdown start measured in timer ticks; the timer interval is 1000 ms, so this is about 30
    /// seconds, and case 30 in serverCheckTimerTick matches this value, so changing it shifts which
    /// announcements fire.
    /// </summary>
    private const int INIT_COMMAND_TIMER = 30;
    /// <summary>
    /// Fixed port used for local games in place of the port chosen in server_host_ip_choice; also
    /// shown in the address-in-use message.
    /// </summary>
    private const int LocalGamePort = 20500;
    /// <summary>
    /// Decremented once per timer tick while enough players wait in the lobby; reset to
    /// INIT_COMMAND_TIMER when the lobby empties, after a match starts, or when the server is busy
    /// at 20 or below.
    /// </summary>
    private int command_timer = INIT_COMMAND_TIMER;

    /// <summary>
    /// Null until the first successful HostServer call, and replaced each time hosting succeeds
    /// again.
    /// </summary>
    private GameServer server_obj;
    /// <summary>
    /// Chosen by shuffleMapType and read by setup_server_settings and CheckGameSession, so all
    /// three agree on the map.
    /// </summary>
    private uint currentMapHash;
    private string currentMapName;
    private GameMode currentGameType;
    /// <summary>
    /// True while Onslaught is the only selected mode; gameTypesSelectionChanged uses it to switch
    /// player_count.Maximum between 4 and 16.
    /// </summary>
    private bool onslaught_only;
    /// <summary>
    /// Guard against re-entry, because removing selections from code raises SelectedValueChanged
    /// again and would run gameTypesSelectionChanged recursively.
    /// </summary>
    private bool updating_game_types;

    // Ctor.
    public LobbyForm()
    {
        InitializeComponent ();
        // Name lists and state are loaded before the handlers are attached and the names copied,
        // so the list boxes start filled and later changes arrive through the handlers.
        AppState.LoadNameLists ();
        AppState.LoadState ();
        ChunkQueries.ResetState ();

        // Both handlers rebuild their list box from the whole collection on any change, and
        // marshal to the UI thread when the change comes from another thread.
        AppState.FlaggedNames.CollectionChanged += new NotifyCollectionChangedEventHandler (flaggedNamesChanged);
        AppState.ApprovedNames.CollectionChanged += new NotifyCollectionChangedEventHandler (approvedNamesChanged);

        foreach (string s in AppState.ApprovedNames)
        {
            allowed_profile.Items.Add (s);
        }
        foreach (string s in AppState.FlaggedNames)
        {
            banned_ip.Items.Add (s);
        }

        // Selecting the first port entry keeps SelectedItem non-null for HostServer and the
        // address-in-use message; getSelectedWorldsForFile may later replace the index with the
        // saved one.
        server_host_ip_choice.SelectedIndex = 0;
    }

    protected override void Dispose(bool disposing)
    {
        // components holds the server_check_timer, so disposing it also stops and frees the timer.
        if (disposing && components != null)
        {
            components.Dispose ();
        }
        base.Dispose (disposing);
    }
    #endregion Ctor

    #region Designer
    /// <summary>
    /// Builds the layout and wires events: the local game checkbox, the mode list's
    /// SelectedValueChanged, the 1000 ms timer tick, the buttons, FormClosing and Load. Ranges set
    /// here bound later assignments: player_count and game_player_count run 1 to 16, per-mode
    /// player counts 1 to 60, CPU counts 1 to 1000, and time limits 0 to 5.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new Container ();
        ComponentResourceManager resources = new ComponentResourceManager (typeof (LobbyForm));
        this.game_name_label = new Label ();
        this.game_name = new TextBox ();
        this.game_pw_label = new Label ();
        this.game_pw = new TextBox ();
        this.local_game_choice = new CheckBox ();
        this.failsafe_user_t = new TextBox ();
        this.failsafe_password = new TextBox ();
        this.failsafe_user_label = new Label ();
        this.failsafe_password_label = new Label ();
        this.game_settings_group = new GroupBox ();
        this.meteor_label = new Label ();
        this.meteor_third_person = new CheckBox ();
        this.meteor_survival_player_count = new NumericUpDown ();
        this.allow_gunblade_PC = new CheckBox ();
        this.o_time_limit = new NumericUpDown ();
        this.sm_time_limit = new NumericUpDown ();
        this.ctf_time_limit = new NumericUpDown ();
        this.time_limit_label = new Label ();
        this.o_label = new Label ();
        this.o_third_person = new CheckBox ();
        this.spleef_cpu_count = new NumericUpDown ();
        this.spleef_third_person = new CheckBox ();
        this.spleef_label = new Label ();
        this.spleef_player_count = new NumericUpDown ();
        this.ls_player_count = new NumericUpDown ();
        this.player_count_label = new Label ();
        this.player_count = new NumericUpDown ();
        this.ls_third_person = new CheckBox ();
        this.ls_allow_scopes = new CheckBox ();
        this.ls_label = new Label ();
        this.dm_allow_scopes = new CheckBox ();
        this.dm_third_person = new CheckBox ();
        this.sm_third_person = new CheckBox ();
        this.ctf_third_person = new CheckBox ();
        this.tdm_third_person = new CheckBox ();
        this.third_person_label = new Label ();
        this.ctf_allow_scopes = new CheckBox ();
        this.tdm_allow_scopes = new CheckBox ();
        this.scopes_label = new Label ();
        this.sm_label = new Label ();
        this.ctf_label = new Label ();
        this.tdm_label = new Label ();
        this.min_players_label = new Label ();
        this.game_player_count = new NumericUpDown ();
        this.dm_label = new Label ();
        this.avaliable_game_types = new ListBox ();
        this.worlds_choice = new ListBox ();
        this.sm_headshots = new CheckBox ();
        this.sm_player_count = new NumericUpDown ();
        this.ctf_cpu_count = new NumericUpDown ();
        this.ctf_headshots = new CheckBox ();
        this.ctf_player_count = new NumericUpDown ();
        this.tdm_cpu_count = new NumericUpDown ();
        this.tdm_headshots = new CheckBox ();
        this.tdm_player_count = new NumericUpDown ();
        this.dm_cpu_count = new NumericUpDown ();
        this.headshots_label = new Label ();
        this.cpu_count_label = new Label ();
        this.players_required_label = new Label ();
        this.dm_player_count = new NumericUpDown ();
        this.worldCurrentlyBeingPlayed = new Label ();
        this.current_set_label = new Label ();
        this.player_status = new ListBox ();
        this.host_status_label = new Label ();
        this.host_game_button = new Button ();
        this.host_settings_group = new GroupBox ();
        this.port_label = new Label ();
        this.server_host_ip_choice = new ComboBox ();
        this.local_game_label = new Label ();
        this.server_check_timer = new Timer (this.components);
        this.players_group = new GroupBox ();
        this.ban_player_button = new Button ();
        this.admin_player_button = new Button ();
        this.close_server_button = new Button ();
        this.accounts_group = new GroupBox ();
        this.add_allowed_button = new Button ();
        this.add_banned_button = new Button ();
        this.remove_selected = new Button ();
        this.remove_allowed_profile = new Button ();
        this.block_address = new TextBox ();
        this.allowed_profile = new ListBox ();
        this.block_account = new TextBox ();
        this.banned_label = new Label ();
        this.allowed_label = new Label ();
        this.banned_ip = new ListBox ();
        this.unused_button = new Button ();
        this.game_settings_group.SuspendLayout ();
        ((ISupportInitialize)this.meteor_survival_player_count).BeginInit ();
        ((ISupportInitialize)this.o_time_limit).BeginInit ();
        ((ISupportInitialize)this.sm_time_limit).BeginInit ();
        ((ISupportInitialize)this.ctf_time_limit).BeginInit ();
        ((ISupportInitialize)this.spleef_cpu_count).BeginInit ();
        ((ISupportInitialize)this.spleef_player_count).BeginInit ();
        ((ISupportInitialize)this.ls_player_count).BeginInit ();
        ((ISupportInitialize)this.player_count).BeginInit ();
        ((ISupportInitialize)this.game_player_count).BeginInit ();
        ((ISupportInitialize)this.sm_player_count).BeginInit ();
        ((ISupportInitialize)this.ctf_cpu_count).BeginInit ();
        ((ISupportInitialize)this.ctf_player_count).BeginInit ();
        ((ISupportInitialize)this.tdm_cpu_count).BeginInit ();
        ((ISupportInitialize)this.tdm_player_count).BeginInit ();
        ((ISupportInitialize)this.dm_cpu_count).BeginInit ();
        ((ISupportInitialize)this.dm_player_count).BeginInit ();
        this.host_settings_group.SuspendLayout ();
        this.players_group.SuspendLayout ();
        this.accounts_group.SuspendLayout ();
        this.SuspendLayout ();
        // 
        // game_name_label
        // 
        this.game_name_label.AutoSize = true;
        this.game_name_label.Location = new Point (11, 22);
        this.game_name_label.Name = StringTable.Get (-916654964);
        this.game_name_label.Size = new Size (69, 13);
        this.game_name_label.TabIndex = 1;
        this.game_name_label.Text = StringTable.Get (-916654951);
        // 
        // game_name
        // 
        this.game_name.Location = new Point (97, 19);
        this.game_name.MaxLength = 35;
        this.game_name.Name = StringTable.Get (-916658295);
        this.game_name.Size = new Size (190, 20);
        this.game_name.TabIndex = 0;
        this.game_name.Text = StringTable.Get (-916654929);
        // 
        // game_pw_label
        // 
        this.game_pw_label.AutoSize = true;
        this.game_pw_label.Location = new Point (11, 48);
        this.game_pw_label.Name = StringTable.Get (-916654906);
        this.game_pw_label.Size = new Size (53, 13);
        this.game_pw_label.TabIndex = 3;
        this.game_pw_label.Text = StringTable.Get (-916710965);
        // 
        // game_pw
        // 
        this.game_pw.Location = new Point (97, 45);
        this.game_pw.Name = StringTable.Get (-916654897);
        this.game_pw.Size = new Size (190, 20);
        this.game_pw.TabIndex = 1;
        // 
        // local_game_choice
        // 
        this.local_game_choice.AutoSize = true;
        this.local_game_choice.Location = new Point (97, 75);
        this.local_game_choice.Name = StringTable.Get (-916714413);
        this.local_game_choice.Size = new Size (15, 14);
        this.local_game_choice.TabIndex = 2;
        this.local_game_choice.UseVisualStyleBackColor = true;
        this.local_game_choice.CheckedChanged += new EventHandler (this.allow_internet_connections_CheckedChanged);
        // 
        // failsafe_user_t
        // 
        this.failsafe_user_t.Location = new Point (120, 92);
        this.failsafe_user_t.Name = StringTable.Get (-916655301);
        this.failsafe_user_t.Size = new Size (126, 20);
        this.failsafe_user_t.TabIndex = 3;
        // 
        // failsafe_password
        // 
        this.failsafe_password.Location = new Point (120, 118);
        this.failsafe_password.Name = StringTable.Get (-916710965);
        this.failsafe_password.PasswordChar = '*';
        this.failsafe_password.Size = new Size (126, 20);
        this.failsafe_password.TabIndex = 4;
        // 
        // failsafe_user_label
        // 
        this.failsafe_user_label.AutoSize = true;
        this.failsafe_user_label.Location = new Point (34, 95);
        this.failsafe_user_label.Name = StringTable.Get (-916654880);
        this.failsafe_user_label.Size = new Size (55, 13);
        this.failsafe_user_label.TabIndex = 10;
        this.failsafe_user_label.Text = StringTable.Get (-916654867);
        // 
        // failsafe_password_label
        // 
        this.failsafe_password_label.AutoSize = true;
        this.failsafe_password_label.Location = new Point (34, 121);
        this.failsafe_password_label.Name = StringTable.Get (-916654852);
        this.failsafe_password_label.Size = new Size (53, 13);
        this.failsafe_password_label.TabIndex = 11;
        this.failsafe_password_label.Text = StringTable.Get (-916710965);
        // 
        // game_settings_group
        // 
        this.game_settings_group.Controls.Add (this.meteor_label);
        this.game_settings_group.Controls.Add (this.meteor_third_person);
        this.game_settings_group.Controls.Add (this.meteor_survival_player_count);
        this.game_settings_group.Controls.Add (this.allow_gunblade_PC);
        this.game_settings_group.Controls.Add (this.o_time_limit);
        this.game_settings_group.Controls.Add (this.sm_time_limit);
        this.game_settings_group.Controls.Add (this.ctf_time_limit);
        this.game_settings_group.Controls.Add (this.time_limit_label);
        this.game_settings_group.Controls.Add (this.o_label);
        this.game_settings_group.Controls.Add (this.o_third_person);
        this.game_settings_group.Controls.Add (this.spleef_cpu_count);
        this.game_settings_group.Controls.Add (this.spleef_third_person);
        this.game_settings_group.Controls.Add (this.spleef_label);
        this.game_settings_group.Controls.Add (this.spleef_player_count);
        this.game_settings_group.Controls.Add (this.ls_player_count);
        this.game_settings_group.Controls.Add (this.player_count_label);
        this.game_settings_group.Controls.Add (this.player_count);
        this.game_settings_group.Controls.Add (this.ls_third_person);
        this.game_settings_group.Controls.Add (this.ls_allow_scopes);
        this.game_settings_group.Controls.Add (this.ls_label);
        this.game_settings_group.Controls.Add (this.dm_allow_scopes);
        this.game_settings_group.Controls.Add (this.dm_third_person);
        this.game_settings_group.Controls.Add (this.sm_third_person);
        this.game_settings_group.Controls.Add (this.ctf_third_person);
        this.game_settings_group.Controls.Add (this.tdm_third_person);
        this.game_settings_group.Controls.Add (this.third_person_label);
        this.game_settings_group.Controls.Add (this.ctf_allow_scopes);
        this.game_settings_group.Controls.Add (this.tdm_allow_scopes);
        this.game_settings_group.Controls.Add (this.scopes_label);
        this.game_settings_group.Controls.Add (this.sm_label);
        this.game_settings_group.Controls.Add (this.ctf_label);
        this.game_settings_group.Controls.Add (this.tdm_label);
        this.game_settings_group.Controls.Add (this.min_players_label);
        this.game_settings_group.Controls.Add (this.game_player_count);
        this.game_settings_group.Controls.Add (this.dm_label);
        this.game_settings_group.Controls.Add (this.avaliable_game_types);
        this.game_settings_group.Controls.Add (this.worlds_choice);
        this.game_settings_group.Controls.Add (this.sm_headshots);
        this.game_settings_group.Controls.Add (this.sm_player_count);
        this.game_settings_group.Controls.Add (this.ctf_cpu_count);
        this.game_settings_group.Controls.Add (this.ctf_headshots);
        this.game_settings_group.Controls.Add (this.ctf_player_count);
        this.game_settings_group.Controls.Add (this.tdm_cpu_count);
        this.game_settings_group.Controls.Add (this.tdm_headshots);
        this.game_settings_group.Controls.Add (this.tdm_player_count);
        this.game_settings_group.Controls.Add (this.dm_cpu_count);
        this.game_settings_group.Controls.Add (this.headshots_label);
        this.game_settings_group.Controls.Add (this.cpu_count_label);
        this.game_settings_group.Controls.Add (this.players_required_label);
        this.game_settings_group.Controls.Add (this.dm_player_count);
        this.game_settings_group.Location = new Point (12, 168);
        this.game_settings_group.Name = StringTable.Get (-916654327);
        this.game_settings_group.Size = new Size (561, 347);
        this.game_settings_group.TabIndex = 1;
        this.game_settings_group.TabStop = false;
        this.game_settings_group.Text = StringTable.Get (-916654311);
        // 
        // meteor_label
        // 
        this.meteor_label.AutoSize = true;
        this.meteor_label.Location = new Point (501, 41);
        this.meteor_label.Name = StringTable.Get (-916654291);
        this.meteor_label.Size = new Size (53, 13);
        this.meteor_label.TabIndex = 81;
        this.meteor_label.Text = StringTable.Get (-916654269);
        // 
        // meteor_third_person
        // 
        this.meteor_third_person.AutoSize = true;
        this.meteor_third_person.Location = new Point (501, 162);
        this.meteor_third_person.Name = StringTable.Get (-916654260);
        this.meteor_third_person.Size = new Size (15, 14);
        this.meteor_third_person.TabIndex = 80;
        this.meteor_third_person.UseVisualStyleBackColor = true;
        // 
        // meteor_survival_player_count
        // 
        this.meteor_survival_player_count.Location = new Point (501, 60);
        this.meteor_survival_player_count.Maximum = new decimal (new int[] { 60, 0, 0, 0 });
        this.meteor_survival_player_count.Minimum = new decimal (new int[] { 1, 0, 0, 0 });
        this.meteor_survival_player_count.Name = StringTable.Get (-916654226);
        this.meteor_survival_player_count.Size = new Size (50, 20);
        this.meteor_survival_player_count.TabIndex = 79;
        this.meteor_survival_player_count.Value = new decimal (new int[] { 10, 0, 0, 0 });
        // 
        // allow_gunblade_PC
        // 
        this.allow_gunblade_PC.AutoSize = true;
        this.allow_gunblade_PC.Location = new Point (356, 15);
        this.allow_gunblade_PC.Name = StringTable.Get (-916654202);
        this.allow_gunblade_PC.Size = new Size (64, 17);
        this.allow_gunblade_PC.TabIndex = 77;
        this.allow_gunblade_PC.Text = StringTable.Get (-916654181);
        this.allow_gunblade_PC.UseVisualStyleBackColor = true;
        // 
        // o_time_limit
        // 
        this.o_time_limit.Location = new Point (444, 112);
        this.o_time_limit.Maximum = new decimal (new int[] { 5, 0, 0, 0 });
        this.o_time_limit.Name = StringTable.Get (-916654172);
        this.o_time_limit.Size = new Size (50, 20);
        this.o_time_limit.TabIndex = 76;
        this.o_time_limit.Value = new decimal (new int[] { 1, 0, 0, 0 });
        // 
        // sm_time_limit
        // 
        this.sm_time_limit.Location = new Point (330, 112);
        this.sm_time_limit.Maximum = new decimal (new int[] { 5, 0, 0, 0 });
        this.sm_time_limit.Name = StringTable.Get (-916654148);
        this.sm_time_limit.Size = new Size (50, 20);
        this.sm_time_limit.TabIndex = 74;
        // 
        // ctf_time_limit
        // 
        this.ctf_time_limit.Location = new Point (222, 112);
        this.ctf_time_limit.Maximum = new decimal (new int[] { 5, 0, 0, 0 });
        this.ctf_time_limit.Name = StringTable.Get (-916654128);
        this.ctf_time_limit.Size = new Size (50, 20);
        this.ctf_time_limit.TabIndex = 73;
        // 
        // time_limit_label
        // 
        this.time_limit_label.AutoSize = true;
        this.time_limit_label.Location = new Point (11, 115);
        this.time_limit_label.Name = StringTable.Get (-916654106);
        this.time_limit_label.Size = new Size (55, 13);
        this.time_limit_label.TabIndex = 75;
        this.time_limit_label.Text = StringTable.Get (-916654096);
        // 
        // o_label
        // 
        this.o_label.AutoSize = true;
        this.o_label.Location = new Point (449, 41);
        this.o_label.Name = StringTable.Get (-916654592);
        this.o_label.Size = new Size (45, 13);
        this.o_label.TabIndex = 72;
        this.o_label.Text = StringTable.Get (-916654574);
        // 
        // o_third_person
        // 
        this.o_third_person.AutoSize = true;
        this.o_third_person.Location = new Point (452, 161);
        this.o_third_person.Name = StringTable.Get (-916654561);
        this.o_third_person.Size = new Size (15, 14);
        this.o_third_person.TabIndex = 71;
        this.o_third_person.UseVisualStyleBackColor = true;
        // 
        // spleef_cpu_count
        // 
        this.spleef_cpu_count.Location = new Point (386, 86);
        this.spleef_cpu_count.Maximum = new decimal (new int[] { 1000, 0, 0, 0 });
        this.spleef_cpu_count.Minimum = new decimal (new int[] { 1, 0, 0, 0 });
        this.spleef_cpu_count.Name = StringTable.Get (-916654532);
        this.spleef_cpu_count.Size = new Size (50, 20);
        this.spleef_cpu_count.TabIndex = 70;
        this.spleef_cpu_count.Value = new decimal (new int[] { 3, 0, 0, 0 });
        // 
        // spleef_third_person
        // 
        this.spleef_third_person.AutoSize = true;
        this.spleef_third_person.Location = new Point (386, 161);
        this.spleef_third_person.Name = StringTable.Get (-916654505);
        this.spleef_third_person.Size = new Size (15, 14);
        this.spleef_third_person.TabIndex = 69;
        this.spleef_third_person.UseVisualStyleBackColor = true;
        // 
        // spleef_label
        // 
        this.spleef_label.AutoSize = true;
        this.spleef_label.Location = new Point (383, 41);
        this.spleef_label.Name = StringTable.Get (-916654479);
        this.spleef_label.Size = new Size (47, 13);
        this.spleef_label.TabIndex = 68;
        this.spleef_label.Text = StringTable.Get (-916654461);
        // 
        // spleef_player_count
        // 
        this.spleef_player_count.Location = new Point (386, 60);
        this.spleef_player_count.Maximum = new decimal (new int[] { 60, 0, 0, 0 });
        this.spleef_player_count.Minimum = new decimal (new int[] { 1, 0, 0, 0 });
        this.spleef_player_count.Name = StringTable.Get (-916654452);
        this.spleef_player_count.Size = new Size (50, 20);
        this.spleef_player_count.TabIndex = 67;
        this.spleef_player_count.Value = new decimal (new int[] { 3, 0, 0, 0 });
        // 
        // ls_player_count
        // 
        this.ls_player_count.Location = new Point (280, 60);
        this.ls_player_count.Maximum = new decimal (new int[] { 60, 0, 0, 0 });
        this.ls_player_count.Minimum = new decimal (new int[] { 1, 0, 0, 0 });
        this.ls_player_count.Name = StringTable.Get (-916654428);
        this.ls_player_count.Size = new Size (44, 20);
        this.ls_player_count.TabIndex = 66;
        this.ls_player_count.Value = new decimal (new int[] { 10, 0, 0, 0 });
        // 
        // player_count_label
        // 
        this.player_count_label.AutoSize = true;
        this.player_count_label.Location = new Point (189, 16);
        this.player_count_label.Name = StringTable.Get (-916654402);
        this.player_count_label.Size = new Size (88, 13);
        this.player_count_label.TabIndex = 65;
        this.player_count_label.Text = StringTable.Get (-916654392);
        // 
        // player_count
        // 
        this.player_count.Location = new Point (290, 14);
        this.player_count.Maximum = new decimal (new int[] { 16, 0, 0, 0 });
        this.player_count.Minimum = new decimal (new int[] { 1, 0, 0, 0 });
        this.player_count.Name = StringTable.Get (-916654366);
        this.player_count.Size = new Size (50, 20);
        this.player_count.TabIndex = 64;
        this.player_count.Value = new decimal (new int[] { 16, 0, 0, 0 });
        // 
        // ls_third_person
        // 
        this.ls_third_person.AutoSize = true;
        this.ls_third_person.Location = new Point (280, 161);
        this.ls_third_person.Name = StringTable.Get (-916654349);
        this.ls_third_person.Size = new Size (15, 14);
        this.ls_third_person.TabIndex = 63;
        this.ls_third_person.UseVisualStyleBackColor = true;
        // 
        // ls_allow_scopes
        // 
        this.ls_allow_scopes.AutoSize = true;
        this.ls_allow_scopes.Checked = true;
        this.ls_allow_scopes.CheckState = CheckState.Checked;
        this.ls_allow_scopes.Location = new Point (280, 183);
        this.ls_allow_scopes.Name = StringTable.Get (-916653809);
        this.ls_allow_scopes.Size = new Size (15, 14);
        this.ls_allow_scopes.TabIndex = 62;
        this.ls_allow_scopes.UseVisualStyleBackColor = true;
        // 
        // ls_label
        // 
        this.ls_label.AutoSize = true;
        this.ls_label.Location = new Point (277, 41);
        this.ls_label.Name = StringTable.Get (-916653785);
        this.ls_label.Size = new Size (34, 13);
        this.ls_label.TabIndex = 61;
        this.ls_label.Text = StringTable.Get (-916653775);
        // 
        // dm_allow_scopes
        // 
        this.dm_allow_scopes.AutoSize = true;
        this.dm_allow_scopes.Checked = true;
        this.dm_allow_scopes.CheckState = CheckState.Checked;
        this.dm_allow_scopes.Location = new Point (112, 184);
        this.dm_allow_scopes.Name = StringTable.Get (-916653764);
        this.dm_allow_scopes.Size = new Size (15, 14);
        this.dm_allow_scopes.TabIndex = 58;
        this.dm_allow_scopes.UseVisualStyleBackColor = true;
        // 
        // dm_third_person
        // 
        this.dm_third_person.AutoSize = true;
        this.dm_third_person.Location = new Point (112, 162);
        this.dm_third_person.Name = StringTable.Get (-916653738);
        this.dm_third_person.Size = new Size (15, 14);
        this.dm_third_person.TabIndex = 57;
        this.dm_third_person.UseVisualStyleBackColor = true;
        // 
        // sm_third_person
        // 
        this.sm_third_person.AutoSize = true;
        this.sm_third_person.Location = new Point (330, 161);
        this.sm_third_person.Name = StringTable.Get (-916653716);
        this.sm_third_person.Size = new Size (15, 14);
        this.sm_third_person.TabIndex = 55;
        this.sm_third_person.UseVisualStyleBackColor = true;
        // 
        // ctf_third_person
        // 
        this.ctf_third_person.AutoSize = true;
        this.ctf_third_person.Location = new Point (222, 161);
        this.ctf_third_person.Name = StringTable.Get (-916653687);
        this.ctf_third_person.Size = new Size (15, 14);
        this.ctf_third_person.TabIndex = 54;
        this.ctf_third_person.UseVisualStyleBackColor = true;
        // 
        // tdm_third_person
        // 
        this.tdm_third_person.AutoSize = true;
        this.tdm_third_person.Location = new Point (166, 161);
        this.tdm_third_person.Name = StringTable.Get (-916653660);
        this.tdm_third_person.Size = new Size (15, 14);
        this.tdm_third_person.TabIndex = 53;
        this.tdm_third_person.UseVisualStyleBackColor = true;
        // 
        // third_person_label
        // 
        this.third_person_label.AutoSize = true;
        this.third_person_label.Location = new Point (11, 162);
        this.third_person_label.Name = StringTable.Get (-916653629);
        this.third_person_label.Size = new Size (92, 13);
        this.third_person_label.TabIndex = 56;
        this.third_person_label.Text = StringTable.Get (-916653619);
        // 
        // ctf_allow_scopes
        // 
        this.ctf_allow_scopes.AutoSize = true;
        this.ctf_allow_scopes.Checked = true;
        this.ctf_allow_scopes.CheckState = CheckState.Checked;
        this.ctf_allow_scopes.Location = new Point (222, 183);
        this.ctf_allow_scopes.Name = StringTable.Get (-916653590);
        this.ctf_allow_scopes.Size = new Size (15, 14);
        this.ctf_allow_scopes.TabIndex = 50;
        this.ctf_allow_scopes.UseVisualStyleBackColor = true;
        // 
        // tdm_allow_scopes
        // 
        this.tdm_allow_scopes.AutoSize = true;
        this.tdm_allow_scopes.Checked = true;
        this.tdm_allow_scopes.CheckState = CheckState.Checked;
        this.tdm_allow_scopes.Location = new Point (166, 183);
        this.tdm_allow_scopes.Name = StringTable.Get (-916653571);
        this.tdm_allow_scopes.Size = new Size (15, 14);
        this.tdm_allow_scopes.TabIndex = 49;
        this.tdm_allow_scopes.UseVisualStyleBackColor = true;
        // 
        // scopes_label
        // 
        this.scopes_label.AutoSize = true;
        this.scopes_label.Location = new Point (11, 184);
        this.scopes_label.Name = StringTable.Get (-916654060);
        this.scopes_label.Size = new Size (78, 13);
        this.scopes_label.TabIndex = 52;
        this.scopes_label.Text = StringTable.Get (-916654042);
        // 
        // sm_label
        // 
        this.sm_label.AutoSize = true;
        this.sm_label.Location = new Point (327, 41);
        this.sm_label.Name = StringTable.Get (-916654021);
        this.sm_label.Size = new Size (39, 13);
        this.sm_label.TabIndex = 43;
        this.sm_label.Text = StringTable.Get (-916654011);
        // 
        // ctf_label
        // 
        this.ctf_label.AutoSize = true;
        this.ctf_label.Location = new Point (219, 41);
        this.ctf_label.Name = StringTable.Get (-916653999);
        this.ctf_label.Size = new Size (27, 13);
        this.ctf_label.TabIndex = 42;
        this.ctf_label.Text = StringTable.Get (-916653981);
        // 
        // tdm_label
        // 
        this.tdm_label.AutoSize = true;
        this.tdm_label.Location = new Point (165, 41);
        this.tdm_label.Name = StringTable.Get (-916653975);
        this.tdm_label.Size = new Size (31, 13);
        this.tdm_label.TabIndex = 41;
        this.tdm_label.Text = StringTable.Get (-916653957);
        // 
        // min_players_label
        // 
        this.min_players_label.AutoSize = true;
        this.min_players_label.Location = new Point (11, 16);
        this.min_players_label.Name = StringTable.Get (-916653951);
        this.min_players_label.Size = new Size (85, 13);
        this.min_players_label.TabIndex = 19;
        this.min_players_label.Text = StringTable.Get (-916653934);
        // 
        // game_player_count
        // 
        this.game_player_count.Location = new Point (112, 14);
        this.game_player_count.Maximum = new decimal (new int[] { 16, 0, 0, 0 });
        this.game_player_count.Minimum = new decimal (new int[] { 1, 0, 0, 0 });
        this.game_player_count.Name = StringTable.Get (-916712639);
        this.game_player_count.Size = new Size (50, 20);
        this.game_player_count.TabIndex = 0;
        this.game_player_count.Value = new decimal (new int[] { 2, 0, 0, 0 });
        // 
        // dm_label
        // 
        this.dm_label.AutoSize = true;
        this.dm_label.Location = new Point (109, 41);
        this.dm_label.Name = StringTable.Get (-916653916);
        this.dm_label.Size = new Size (24, 13);
        this.dm_label.TabIndex = 40;
        this.dm_label.Text = StringTable.Get (-916653903);
        // 
        // avaliable_game_types
        // 
        this.avaliable_game_types.FormattingEnabled = true;
        this.avaliable_game_types.Location = new Point (280, 209);
        this.avaliable_game_types.Name = StringTable.Get (-916712503);
        this.avaliable_game_types.SelectionMode = SelectionMode.MultiSimple;
        this.avaliable_game_types.Size = new Size (214, 121);
        this.avaliable_game_types.TabIndex = 12;
        this.avaliable_game_types.SelectedValueChanged += new EventHandler (this.gameTypesSelectionChanged);
        // 
        // worlds_choice
        // 
        this.worlds_choice.FormattingEnabled = true;
        this.worlds_choice.Location = new Point (14, 210);
        this.worlds_choice.Name = StringTable.Get (-916685169);
        this.worlds_choice.SelectionMode = SelectionMode.MultiSimple;
        this.worlds_choice.Size = new Size (260, 121);
        this.worlds_choice.TabIndex = 11;
        // 
        // sm_headshots
        // 
        this.sm_headshots.AutoSize = true;
        this.sm_headshots.Checked = true;
        this.sm_headshots.CheckState = CheckState.Checked;
        this.sm_headshots.Location = new Point (330, 139);
        this.sm_headshots.Name = StringTable.Get (-916653890);
        this.sm_headshots.Size = new Size (15, 14);
        this.sm_headshots.TabIndex = 10;
        this.sm_headshots.UseVisualStyleBackColor = true;
        // 
        // sm_player_count
        // 
        this.sm_player_count.Location = new Point (330, 60);
        this.sm_player_count.Maximum = new decimal (new int[] { 60, 0, 0, 0 });
        this.sm_player_count.Minimum = new decimal (new int[] { 1, 0, 0, 0 });
        this.sm_player_count.Name = StringTable.Get (-916653868);
        this.sm_player_count.Size = new Size (50, 20);
        this.sm_player_count.TabIndex = 9;
        this.sm_player_count.Value = new decimal (new int[] { 15, 0, 0, 0 });
        // 
        // ctf_cpu_count
        // 
        this.ctf_cpu_count.Location = new Point (222, 86);
        this.ctf_cpu_count.Maximum = new decimal (new int[] { 1000, 0, 0, 0 });
        this.ctf_cpu_count.Minimum = new decimal (new int[] { 1, 0, 0, 0 });
        this.ctf_cpu_count.Name = StringTable.Get (-916653841);
        this.ctf_cpu_count.Size = new Size (50, 20);
        this.ctf_cpu_count.TabIndex = 7;
        this.ctf_cpu_count.Value = new decimal (new int[] { 3, 0, 0, 0 });
        // 
        // ctf_headshots
        // 
        this.ctf_headshots.AutoSize = true;
        this.ctf_headshots.Checked = true;
        this.ctf_headshots.CheckState = CheckState.Checked;
        this.ctf_headshots.Location = new Point (222, 139);
        this.ctf_headshots.Name = StringTable.Get (-916653309);
        this.ctf_headshots.Size = new Size (15, 14);
        this.ctf_headshots.TabIndex = 8;
        this.ctf_headshots.UseVisualStyleBackColor = true;
        // 
        // ctf_player_count
        // 
        this.ctf_player_count.Location = new Point (222, 60);
        this.ctf_player_count.Maximum = new decimal (new int[] { 60, 0, 0, 0 });
        this.ctf_player_count.Minimum = new decimal (new int[] { 1, 0, 0, 0 });
        this.ctf_player_count.Name = StringTable.Get (-916653285);
        this.ctf_player_count.Size = new Size (50, 20);
        this.ctf_player_count.TabIndex = 6;
        this.ctf_player_count.Value = new decimal (new int[] { 15, 0, 0, 0 });
        // 
        // tdm_cpu_count
        // 
        this.tdm_cpu_count.Location = new Point (166, 86);
        this.tdm_cpu_count.Maximum = new decimal (new int[] { 1000, 0, 0, 0 });
        this.tdm_cpu_count.Minimum = new decimal (new int[] { 1, 0, 0, 0 });
        this.tdm_cpu_count.Name = StringTable.Get (-916653268);
        this.tdm_cpu_count.Size = new Size (50, 20);
        this.tdm_cpu_count.TabIndex = 4;
        this.tdm_cpu_count.Value = new decimal (new int[] { 50, 0, 0, 0 });
        // 
        // tdm_headshots
        // 
        this.tdm_headshots.AutoSize = true;
        this.tdm_headshots.Checked = true;
        this.tdm_headshots.CheckState = CheckState.Checked;
        this.tdm_headshots.Location = new Point (166, 139);
        this.tdm_headshots.Name = StringTable.Get (-916653248);
        this.tdm_headshots.Size = new Size (15, 14);
        this.tdm_headshots.TabIndex = 5;
        this.tdm_headshots.UseVisualStyleBackColor = true;
        // 
        // tdm_player_count
        // 
        this.tdm_player_count.Location = new Point (166, 60);
        this.tdm_player_count.Maximum = new decimal (new int[] { 60, 0, 0, 0 });
        this.tdm_player_count.Minimum = new decimal (new int[] { 1, 0, 0, 0 });
        this.tdm_player_count.Name = StringTable.Get (-916653224);
        this.tdm_player_count.Size = new Size (50, 20);
        this.tdm_player_count.TabIndex = 3;
        this.tdm_player_count.Value = new decimal (new int[] { 15, 0, 0, 0 });
        // 
        // dm_cpu_count
        // 
        this.dm_cpu_count.Location = new Point (112, 86);
        this.dm_cpu_count.Maximum = new decimal (new int[] { 1000, 0, 0, 0 });
        this.dm_cpu_count.Minimum = new decimal (new int[] { 1, 0, 0, 0 });
        this.dm_cpu_count.Name = StringTable.Get (-916653203);
        this.dm_cpu_count.Size = new Size (50, 20);
        this.dm_cpu_count.TabIndex = 2;
        this.dm_cpu_count.Value = new decimal (new int[] { 20, 0, 0, 0 });
        // 
        // headshots_label
        // 
        this.headshots_label.AutoSize = true;
        this.headshots_label.Location = new Point (11, 140);
        this.headshots_label.Name = StringTable.Get (-916653184);
        this.headshots_label.Size = new Size (95, 13);
        this.headshots_label.TabIndex = 25;
        this.headshots_label.Text = StringTable.Get (-916653171);
        // 
        // cpu_count_label
        // 
        this.cpu_count_label.AutoSize = true;
        this.cpu_count_label.Location = new Point (11, 89);
        this.cpu_count_label.Name = StringTable.Get (-916653145);
        this.cpu_count_label.Size = new Size (73, 13);
        this.cpu_count_label.TabIndex = 24;
        this.cpu_count_label.Text = StringTable.Get (-916653136);
        // 
        // players_required_label
        // 
        this.players_required_label.AutoSize = true;
        this.players_required_label.Location = new Point (11, 62);
        this.players_required_label.Name = StringTable.Get (-916653113);
        this.players_required_label.Size = new Size (73, 13);
        this.players_required_label.TabIndex = 15;
        this.players_required_label.Text = StringTable.Get (-916653104);
        // 
        // dm_player_count
        // 
        this.dm_player_count.Location = new Point (112, 60);
        this.dm_player_count.Maximum = new decimal (new int[] { 60, 0, 0, 0 });
        this.dm_player_count.Minimum = new decimal (new int[] { 1, 0, 0, 0 });
        this.dm_player_count.Name = StringTable.Get (-916653081);
        this.dm_player_count.Size = new Size (50, 20);
        this.dm_player_count.TabIndex = 1;
        this.dm_player_count.Value = new decimal (new int[] { 15, 0, 0, 0 });
        // 
        // worldCurrentlyBeingPlayed
        // 
        this.worldCurrentlyBeingPlayed.AutoSize = true;
        this.worldCurrentlyBeingPlayed.Location = new Point (176, 34);
        this.worldCurrentlyBeingPlayed.Name = StringTable.Get (-916713828);
        this.worldCurrentlyBeingPlayed.Size = new Size (35, 13);
        this.worldCurrentlyBeingPlayed.TabIndex = 17;
        this.worldCurrentlyBeingPlayed.Text = StringTable.Get (-916653061);
        // 
        // current_set_label
        // 
        this.current_set_label.AutoSize = true;
        this.current_set_label.Location = new Point (176, 21);
        this.current_set_label.Name = StringTable.Get (-916716069);
        this.current_set_label.Size = new Size (35, 13);
        this.current_set_label.TabIndex = 16;
        this.current_set_label.Text = StringTable.Get (-916653951);
        // 
        // player_status
        // 
        this.player_status.FormattingEnabled = true;
        this.player_status.Location = new Point (6, 19);
        this.player_status.Name = StringTable.Get (-916710545);
        this.player_status.Size = new Size (154, 186);
        this.player_status.TabIndex = 0;
        // 
        // host_status_label
        // 
        this.host_status_label.AutoSize = true;
        this.host_status_label.ForeColor = Color.Red;
        this.host_status_label.Location = new Point (427, 521);
        this.host_status_label.Name = StringTable.Get (-916653564);
        this.host_status_label.Size = new Size (21, 13);
        this.host_status_label.TabIndex = 12;
        this.host_status_label.Text = StringTable.Get (-916653542);
        // 
        // host_game_button
        // 
        this.host_game_button.Location = new Point (97, 521);
        this.host_game_button.Name = StringTable.Get (-916710593);
        this.host_game_button.Size = new Size (152, 36);
        this.host_game_button.TabIndex = 0;
        this.host_game_button.Text = StringTable.Get (-916710593);
        this.host_game_button.UseVisualStyleBackColor = true;
        this.host_game_button.Click += new EventHandler (this.HostButtonClick);
        // 
        // host_settings_group
        // 
        this.host_settings_group.Controls.Add (this.port_label);
        this.host_settings_group.Controls.Add (this.server_host_ip_choice);
        this.host_settings_group.Controls.Add (this.local_game_label);
        this.host_settings_group.Controls.Add (this.game_pw);
        this.host_settings_group.Controls.Add (this.game_name_label);
        this.host_settings_group.Controls.Add (this.local_game_choice);
        this.host_settings_group.Controls.Add (this.game_name);
        this.host_settings_group.Controls.Add (this.game_pw_label);
        this.host_settings_group.Controls.Add (this.failsafe_password_label);
        this.host_settings_group.Controls.Add (this.failsafe_user_t);
        this.host_settings_group.Controls.Add (this.failsafe_password);
        this.host_settings_group.Controls.Add (this.failsafe_user_label);
        this.host_settings_group.Location = new Point (12, 3);
        this.host_settings_group.Name = StringTable.Get (-916653533);
        this.host_settings_group.Size = new Size (561, 159);
        this.host_settings_group.TabIndex = 0;
        this.host_settings_group.TabStop = false;
        this.host_settings_group.Text = StringTable.Get (-916653517);
        // 
        // port_label
        // 
        this.port_label.AutoSize = true;
        this.port_label.Location = new Point (294, 21);
        this.port_label.Name = StringTable.Get (-916653499);
        this.port_label.Size = new Size (26, 13);
        this.port_label.TabIndex = 14;
        this.port_label.Text = StringTable.Get (-916710418);
        // 
        // server_host_ip_choice
        // 
        this.server_host_ip_choice.DropDownStyle = ComboBoxStyle.DropDownList;
        this.server_host_ip_choice.FormattingEnabled = true;
        this.server_host_ip_choice.Items.AddRange (new object[] {
            StringTable.Get (-916653483),
            StringTable.Get (-916653471),
            StringTable.Get (-916653459),
            StringTable.Get (-916653447),
            StringTable.Get (-916653435),
            StringTable.Get (-916653423),
            StringTable.Get (-916653411),
            StringTable.Get (-916653399),
            StringTable.Get (-916653387),
            StringTable.Get (-916653375),
            StringTable.Get (-916653363)});
        this.server_host_ip_choice.Location = new Point (326, 16);
        this.server_host_ip_choice.MaxDropDownItems = 11;
        this.server_host_ip_choice.Name = StringTable.Get (-916653351);
        this.server_host_ip_choice.Size = new Size (68, 21);
        this.server_host_ip_choice.TabIndex = 13;
        // 
        // local_game_label
        // 
        this.local_game_label.AutoSize = true;
        this.local_game_label.Location = new Point (11, 75);
        this.local_game_label.Name = StringTable.Get (-916653061);
        this.local_game_label.Size = new Size (61, 13);
        this.local_game_label.TabIndex = 7;
        this.local_game_label.Text = StringTable.Get (-916653325);
        // 
        // server_check_timer
        // 
        this.server_check_timer.Interval = 1000;
        this.server_check_timer.Tick += new EventHandler (this.serverCheckTimerTick);
        // 
        // players_group
        // 
        this.players_group.Controls.Add (this.ban_player_button);
        this.players_group.Controls.Add (this.admin_player_button);
        this.players_group.Controls.Add (this.player_status);
        this.players_group.Controls.Add (this.current_set_label);
        this.players_group.Controls.Add (this.worldCurrentlyBeingPlayed);
        this.players_group.Location = new Point (579, 228);
        this.players_group.Name = StringTable.Get (-916652797);
        this.players_group.Size = new Size (337, 251);
        this.players_group.TabIndex = 2;
        this.players_group.TabStop = false;
        this.players_group.Text = StringTable.Get (-916652781);
        // 
        // ban_player_button
        // 
        this.ban_player_button.Location = new Point (7, 216);
        this.ban_player_button.Name = StringTable.Get (-916652759);
        this.ban_player_button.Size = new Size (74, 24);
        this.ban_player_button.TabIndex = 18;
        this.ban_player_button.Text = StringTable.Get (-916694927);
        this.ban_player_button.UseVisualStyleBackColor = true;
        this.ban_player_button.Click += new EventHandler (this.banSelectedPlayer);
        // 
        // admin_player_button
        // 
        this.admin_player_button.Location = new Point (87, 216);
        this.admin_player_button.Name = StringTable.Get (-916652735);
        this.admin_player_button.Size = new Size (74, 24);
        this.admin_player_button.TabIndex = 11;
        this.admin_player_button.Text = StringTable.Get (-916652702);
        this.admin_player_button.UseVisualStyleBackColor = true;
        this.admin_player_button.Click += new EventHandler (this.adminSelectedPlayer);
        // 
        // close_server_button
        // 
        this.close_server_button.Location = new Point (266, 521);
        this.close_server_button.Name = StringTable.Get (-916657312);
        this.close_server_button.Size = new Size (152, 36);
        this.close_server_button.TabIndex = 1;
        this.close_server_button.Text = StringTable.Get (-916657312);
        this.close_server_button.UseVisualStyleBackColor = true;
        this.close_server_button.Click += new EventHandler (this.CloseServerHosterForm);
        // 
        // accounts_group
        // 
        this.accounts_group.Controls.Add (this.add_allowed_button);
        this.accounts_group.Controls.Add (this.add_banned_button);
        this.accounts_group.Controls.Add (this.remove_selected);
        this.accounts_group.Controls.Add (this.remove_allowed_profile);
        this.accounts_group.Controls.Add (this.block_address);
        this.accounts_group.Controls.Add (this.allowed_profile);
        this.accounts_group.Controls.Add (this.block_account);
        this.accounts_group.Controls.Add (this.banned_label);
        this.accounts_group.Controls.Add (this.allowed_label);
        this.accounts_group.Controls.Add (this.banned_ip);
        this.accounts_group.Location = new Point (579, 3);
        this.accounts_group.Name = StringTable.Get (-916652685);
        this.accounts_group.Size = new Size (337, 219);
        this.accounts_group.TabIndex = 3;
        this.accounts_group.TabStop = false;
        this.accounts_group.Text = StringTable.Get (-916695238);
        // 
        // add_allowed_button
        // 
        this.add_allowed_button.Location = new Point (45, 186);
        this.add_allowed_button.Name = StringTable.Get (-916652669);
        this.add_allowed_button.Size = new Size (55, 24);
        this.add_allowed_button.TabIndex = 10;
        this.add_allowed_button.Text = StringTable.Get (-916695830);
        this.add_allowed_button.UseVisualStyleBackColor = true;
        this.add_allowed_button.Click += new EventHandler (this.addAlwaysAllowedAccount);
        // 
        // add_banned_button
        // 
        this.add_banned_button.Location = new Point (215, 186);
        this.add_banned_button.Name = StringTable.Get (-916652654);
        this.add_banned_button.Size = new Size (55, 24);
        this.add_banned_button.TabIndex = 9;
        this.add_banned_button.Text = StringTable.Get (-916695830);
        this.add_banned_button.UseVisualStyleBackColor = true;
        this.add_banned_button.Click += new EventHandler (this.addBannedIP);
        // 
        // remove_selected
        // 
        this.remove_selected.Location = new Point (276, 186);
        this.remove_selected.Name = StringTable.Get (-916652641);
        this.remove_selected.Size = new Size (55, 24);
        this.remove_selected.TabIndex = 8;
        this.remove_selected.Text = StringTable.Get (-916660112);
        this.remove_selected.UseVisualStyleBackColor = true;
        this.remove_selected.Click += new EventHandler (this.removeBanned);
        // 
        // remove_allowed_profile
        // 
        this.remove_allowed_profile.Location = new Point (106, 186);
        this.remove_allowed_profile.Name = StringTable.Get (-916652625);
        this.remove_allowed_profile.Size = new Size (55, 24);
        this.remove_allowed_profile.TabIndex = 7;
        this.remove_allowed_profile.Text = StringTable.Get (-916660112);
        this.remove_allowed_profile.UseVisualStyleBackColor = true;
        this.remove_allowed_profile.Click += new EventHandler (this.removeAllowedPlayer);
        // 
        // block_address
        // 
        this.block_address.Location = new Point (176, 165);
        this.block_address.Name = StringTable.Get (-916652611);
        this.block_address.Size = new Size (155, 20);
        this.block_address.TabIndex = 6;
        // 
        // allowed_profile
        // 
        this.allowed_profile.FormattingEnabled = true;
        this.allowed_profile.Location = new Point (6, 29);
        this.allowed_profile.Name = StringTable.Get (-916695226);
        this.allowed_profile.Size = new Size (155, 134);
        this.allowed_profile.TabIndex = 5;
        // 
        // block_account
        // 
        this.block_account.Location = new Point (6, 165);
        this.block_account.Name = StringTable.Get (-916652594);
        this.block_account.Size = new Size (155, 20);
        this.block_account.TabIndex = 4;
        // 
        // banned_label
        // 
        this.banned_label.AutoSize = true;
        this.banned_label.Location = new Point (173, 16);
        this.banned_label.Name = StringTable.Get (-916652583);
        this.banned_label.Size = new Size (45, 13);
        this.banned_label.TabIndex = 3;
        this.banned_label.Text = StringTable.Get (-916652565);
        // 
        // allowed_label
        // 
        this.allowed_label.AutoSize = true;
        this.allowed_label.Location = new Point (6, 13);
        this.allowed_label.Name = StringTable.Get (-916652550);
        this.allowed_label.Size = new Size (75, 13);
        this.allowed_label.TabIndex = 2;
        this.allowed_label.Text = StringTable.Get (-916653052);
        // 
        // banned_ip
        // 
        this.banned_ip.FormattingEnabled = true;
        this.banned_ip.Location = new Point (176, 30);
        this.banned_ip.Name = StringTable.Get (-916694863);
        this.banned_ip.Size = new Size (155, 134);
        this.banned_ip.TabIndex = 1;
        // 
        // unused_button
        // 
        this.unused_button.Enabled = false;
        this.unused_button.Location = new Point (13, 521);
        this.unused_button.Name = StringTable.Get (-916653032);
        this.unused_button.Size = new Size (75, 36);
        this.unused_button.TabIndex = 4;
        this.unused_button.Text = StringTable.Get (-916653014);
        this.unused_button.UseVisualStyleBackColor = true;
        this.unused_button.Visible = false;
        this.unused_button.Click += new EventHandler (this.unusedButtonClick);
        // 
        // LobbyForm
        // 
        this.AutoScaleDimensions = new SizeF (6f, 13f);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new Size (922, 569);
        this.Controls.Add (this.unused_button);
        this.Controls.Add (this.accounts_group);
        this.Controls.Add (this.close_server_button);
        this.Controls.Add (this.players_group);
        this.Controls.Add (this.host_game_button);
        this.Controls.Add (this.host_settings_group);
        this.Controls.Add (this.host_status_label);
        this.Controls.Add (this.game_settings_group);
        this.Icon = (Icon)resources.GetObject (StringTable.Get (-916652998));
        this.Name = StringTable.Get (-916652981);
        this.Text = StringTable.Get (-916652964);
        this.FormClosing += new FormClosingEventHandler (this.FormClosingSave);
        this.Load += new EventHandler (this.FormLoaded);
        this.game_settings_group.ResumeLayout (false);
        this.game_settings_group.PerformLayout ();
        ((ISupportInitialize)this.meteor_survival_player_count).EndInit ();
        ((ISupportInitialize)this.o_time_limit).EndInit ();
        ((ISupportInitialize)this.sm_time_limit).EndInit ();
        ((ISupportInitialize)this.ctf_time_limit).EndInit ();
        ((ISupportInitialize)this.spleef_cpu_count).EndInit ();
        ((ISupportInitialize)this.spleef_player_count).EndInit ();
        ((ISupportInitialize)this.ls_player_count).EndInit ();
        ((ISupportInitialize)this.player_count).EndInit ();
        ((ISupportInitialize)this.game_player_count).EndInit ();
        ((ISupportInitialize)this.sm_player_count).EndInit ();
        ((ISupportInitialize)this.ctf_cpu_count).EndInit ();
        ((ISupportInitialize)this.ctf_player_count).EndInit ();
        ((ISupportInitialize)this.tdm_cpu_count).EndInit ();
        ((ISupportInitialize)this.tdm_player_count).EndInit ();
        ((ISupportInitialize)this.dm_cpu_count).EndInit ();
        ((ISupportInitialize)this.dm_player_count).EndInit ();
        this.host_settings_group.ResumeLayout (false);
        this.host_settings_group.PerformLayout ();
        this.players_group.ResumeLayout (false);
        this.players_group.PerformLayout ();
        this.accounts_group.ResumeLayout (false);
        this.accounts_group.PerformLayout ();
        this.ResumeLayout (false);
        this.PerformLayout ();
    }
    #endregion Designer

    #region Methods
    /// <summary>
    /// Hashes the users password with the salt and logs in at the authentication service.
    /// </summary>
    /// <returns>The session key</returns>
    internal static string AuthenticateUser(string userName, string userPassword)
    {
        // The salt from Labels.PWHashSalt is used as the HMAC key, so the service receives a
        // 20-byte HMAC-SHA1 digest of the UTF-8 password and never the password text.
        HMACSHA1 SaltedPassHMAC = new HMACSHA1 (Encoding.UTF8.GetBytes (Labels.PWHashSalt)); // the encryption key...

        // To be encoded, the password must be a byte array.
        byte[] btarray_SaltedPassword = Encoding.UTF8.GetBytes (userPassword);
        // Hash and salt the password.
        byte[] btarray_SaltedPassHash = SaltedPassHMAC.ComputeHash (btarray_SaltedPassword);

        // The using block closes the service client once Authenticate returns; a rejected login
        // arrives as a FaultException, which HostServer turns into a status message.
        using (UserAuthenticationClient uac = new UserAuthenticationClient (StringTable.Get (-916684977), AppState.GetServiceEndpoint ()))
        {
            return uac.Authenticate (new UserInfo () { user_name = userName, user_password = btarray_SaltedPassHash }, true, UserInfo.Client.Desura);
        }
    }

    #endregion

    #region Button and Checkbox events

    private void HostServer()
    {
        // Clears any earlier message, so a label that is still empty after the call means no early
        // return set one.
        host_status_label.Text = string.Empty;
        // A mode and a world are both needed for shuffleMapType to index SelectedItems; without
        // them nothing is created and only the status text changes.
        if (avaliable_game_types.SelectedItems.Count == 0 || worlds_choice.SelectedItems.Count == 0)
        {
            host_status_label.Text = StringTable.Get (-916652041);
            return;
        }

        string sessionk;
        // Starts as a local description taken straight from the form fields; the internet branch
        // below then sets IsLocal, Address, Port, MapName and Description.
        ServerInfo newSettings = new ServerInfo()
        {
            Description = string.Empty,
            Address = null,
            IsLocal = true,
            IsPasswordProtected = local_game_choice.Checked,
            GameVersion = game_pw.Text,
            HostName = game_name.Text,
        };

        // Local games skip address lookup and authentication and always use LocalGamePort.
        if (local_game_choice.Checked)
            newSettings.Port = LocalGamePort;
        else
        {
            string hostname = Dns.GetHostName();
            IPHostEntry ipEntry = Dns.GetHostEntry (hostname);

            // Get all ip adresses and select ipv4.
            newSettings.IsLocal = false;
            // The loop keeps overwriting Address, so the last IPv4 address in the host entry wins;
            // with no IPv4 address, Address stays null.
            foreach (IPAddress ip in ipEntry.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                    newSettings.Address = ip;
            }

            // The port comes from the text of the selected combo entry; a value that is not an
            // integer throws FormatException here, outside the try below.
            newSettings.Port = int.Parse (server_host_ip_choice.SelectedItem.ToString ());
            host_status_label.Text = string.Empty;
            try
            {
                // Only after authentication succeeds are the session key stored in
                // AppState.LogUser, the host addresses logged and the StatusUpdater worker
                // started; any exception returns before a server is created.
                sessionk = AuthenticateUser (failsafe_user_t.Text, failsafe_password.Text);
                newSettings.MapName = failsafe_user_t.Text;
                AppState.LogUser = sessionk;
                newSettings.Description = AppState.LogUser;
                startInternetChecks();
                StatusUpdater.StartWorker (AppState.LogUser);
            }
            catch (FaultException<DataServiceCustomException> excep)
            {
                // Maps the fault's error type to a user message; both temporary-ban cases format
                // the fault detail's Message into the text, for example the remaining ban time the
                // service returned.
                DataServiceCustomException.Error errorType = excep.Detail.ErrorType;
                switch(errorType)
                {
                    case DataServiceCustomException.Error.InvalidUsername:
                    case DataServiceCustomException.Error.InvalidPassword:
                        host_status_label.Text = DenyMessages.GameLogInIncorrect();
                        break;
                    case DataServiceCustomException.Error.UserHasBeenBanned:
                        host_status_label.Text = DenyMessages.UserLogInPermanentlyBanned();
                        break;
                    case DataServiceCustomException.Error.UserTemporarilyBanned:
                        host_status_label.Text = string.Format (DenyMessages.UserLogInTemporarilyBanned (), excep.Detail.Message);
                        break;
                    case DataServiceCustomException.Error.NoGameKeyOnAccount:
                        host_status_label.Text = DenyMessages.GameLogInNoKey();
                        break;
                    case DataServiceCustomException.Error.GameKeyNoLongerValid:
                        host_status_label.Text = DenyMessages.GameLogInKeyInvalid();
                        break;
                    case DataServiceCustomException.Error.IPAddressBanned:
                        host_status_label.Text = DenyMessages.IPLogInPermanentlyBanned ();
                        break;
                    case DataServiceCustomException.Error.IPAddressTemporarilyBanned:
                        host_status_label.Text = string.Format (DenyMessages.IPLogInTemporarilyBanned (), excep.Detail.Message);
                        break;
                    case DataServiceCustomException.Error.UserAlreadyLoggedIn:
                        host_status_label.Text = DenyMessages.GameLogInAlreadyLoggedIn();
                        break;
                    default:
                        host_status_label.Text = DenyMessages.GameLogInGeneric();
                        break;
                }
                return; // We haven't logged in correctly.
            }
            catch (Exception )
            {
                host_status_label.Text = DenyMessages.GameLogInGeneric();
                return;
            }
        }

        // The timer is enabled only after server_obj is set, because every tick locks
        // server_obj.SyncRoot; shuffleMapType picks mode and map before the settings are applied.
        server_obj = new GameServer (newSettings, true);
        server_check_timer.Enabled = true;
        shuffleMapType ();
        setup_server_settings ();
        host_game_button.Enabled = false;
        // Server will allow clients to connect now.
    }

    private void HostButtonClick (object sender, EventArgs e)
    {
        string filtered;
        // Enforce mode rejects a game name that fails the profanity filter, and nothing is hosted;
        // the filtered output is not used.
        if (!AppState.FilterProfanity (game_name.Text, AppState.FilterMode.Enforce, out filtered))
        {
            host_status_label.Text = StringTable.Get (-916652902);
            return;
        }

        try
        {
            HostServer ();
        }
        catch (SocketException excep)
        {
            // 10048 is the Winsock address-in-use error: the message names the port in use and the
            // form is reset, while any other socket error is rethrown to the caller.
            if (excep.ErrorCode == 10048)
            {
                MessageBox.Show (StringTable.Get (-916652857) + (local_game_choice.Checked ? LocalGamePort.ToString () : server_host_ip_choice.SelectedItem.ToString ()) + StringTable.Get (-916685312), StringTable.Get (-916652271));
                CloseServerHosterForm (sender, e);
                return;
            }
            throw;
        }
        close_server_button.Enabled = true;
    }

    /// <summary>
    /// Failing to log the host addresses shows a message box but does not stop hosting.
    /// </summary>
    private void startInternetChecks ()
    {
        try
        {
            ClientUtilities.LogHostAddresses ();
        }
        catch (Exception)
        {
            MessageBox.Show (StringTable.Get (-916652938));
        }
    }

    #region Form events
    /// <summary>
    /// Returns the form to its pre-host state and asks the server to restart; server_obj keeps its
    /// reference. Callers pass null sender and args, so the parameters must stay unused.
    /// </summary>
    private void CloseServerHosterForm (object sender, EventArgs e)
    {
        host_game_button.Enabled = true;
        close_server_button.Enabled = false;
        player_status.Items.Clear ();
        server_check_timer.Enabled = false;

        // State is saved on every reset, so approved and flagged name changes persist even without
        // a clean exit.
        AppState.SaveState ();

        if (server_obj != null)
            server_obj.RequestRestart ();
    }

    private void FormLoaded (object sender, EventArgs e)
    {
        host_status_label.Text = string.Empty;
        current_set_label.Text = string.Empty;
        worldCurrentlyBeingPlayed.Text = string.Empty;
        // Exit and unhandled-exception hooks both save state, covering shutdowns that skip
        // FormClosing.
        Application.ApplicationExit += new EventHandler (shutDownApp);
        AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler (shutDownAppDom);

        // Modes are added in a fixed order; getSelectedWorldsForFile and saveSettingsFile address
        // them by index 0 to 7, so reordering here breaks saved files.
        avaliable_game_types.Items.Add (GameMode.DeathMatch);
        avaliable_game_types.Items.Add (GameMode.TeamDeathMatch);
        avaliable_game_types.Items.Add (GameMode.CaptureTheFlag);
        avaliable_game_types.Items.Add (GameMode.SiegeMode);
        avaliable_game_types.Items.Add (GameMode.LavaSurvival);
        avaliable_game_types.Items.Add (GameMode.Spleef);
        avaliable_game_types.Items.Add (GameMode.Onslaught);
        avaliable_game_types.Items.Add (GameMode.MeteorSurvival);

        // Every mode except Onslaught is selected by default, because selecting Onslaught makes
        // gameTypesSelectionChanged clear all other modes.
        avaliable_game_types.SelectedItems.Add (GameMode.DeathMatch);
        avaliable_game_types.SelectedItems.Add (GameMode.TeamDeathMatch);
        avaliable_game_types.SelectedItems.Add (GameMode.CaptureTheFlag);
        avaliable_game_types.SelectedItems.Add (GameMode.SiegeMode);
        avaliable_game_types.SelectedItems.Add (GameMode.LavaSurvival);
        avaliable_game_types.SelectedItems.Add (GameMode.Spleef);
        avaliable_game_types.SelectedItems.Add (GameMode.MeteorSurvival);
        // Must run after the mode items exist, since it selects them by index; it also clears
        // these defaults when a readable settings file exists. A null result means no saved world
        // list.
        List<string> worlds = getSelectedWorldsForFile ();
        foreach (MapInfo2 map in AppState.TempArchives.GetValues ())
        {
            worlds_choice.Items.Add (map);
            // With no saved list every world is selected; otherwise only worlds whose Name appears
            // in the saved list, compared case-sensitively.
            if (worlds == null || worlds.Contains (map.Name))
                worlds_choice.SelectedItems.Add (map);
        }
    }

    private void FormClosingSave (object sender, FormClosingEventArgs e)
    {
        // Writes the settings file on every close, whatever the close reason.
        saveSettingsFile ();
    }

    private void shutDownAppDom (object o, UnhandledExceptionEventArgs args)
    {
        AppState.SaveState ();
    }

    private void shutDownApp (object o, EventArgs args)
    {
        AppState.SaveState ();
    }
    #endregion Form Events
    #endregion Button and Checkbox events

    #region Server ban controls

    private void allow_internet_connections_CheckedChanged (object sender, EventArgs e)
    {
        // Local games never authenticate in HostServer, so the credential boxes are disabled while
        // the checkbox is checked.
        failsafe_user_t.Enabled = !local_game_choice.Checked;
        failsafe_password.Enabled = !local_game_choice.Checked;
    }

    private void approvedNamesChanged (object sender, NotifyCollectionChangedEventArgs e)
    {
        // Invoke waits until the UI thread has rebuilt the list; the event args are ignored and
        // the whole collection is re-read.
        if (InvokeRequired)
        {
            Invoke (new NotifyCollectionChangedEventHandler (approvedNamesChanged), sender, e);
            return;
        }
        allowed_profile.Items.Clear ();
        foreach (string s in AppState.ApprovedNames)
        {
            allowed_profile.Items.Add (s);
        }
    }

    private void flaggedNamesChanged (object sender, NotifyCollectionChangedEventArgs e)
    {
        if (InvokeRequired)
        {
            // BeginInvoke queues the rebuild without waiting, so the list shows the collection as
            // it is when the UI thread gets to it.
            BeginInvoke (new NotifyCollectionChangedEventHandler (flaggedNamesChanged), sender, e);
            return;
        }
        banned_ip.Items.Clear ();
        foreach (string s in AppState.FlaggedNames)
        {
            banned_ip.Items.Add (s);
        }
    }

    private void banSelectedPlayer (object sender, EventArgs e)
    {
        // Bans the selected player's display name as shown, without case change; the banned list
        // box updates through flaggedNamesChanged.
        if (player_status.SelectedItem != null && !AppState.FlaggedNames.Contains ( player_status.SelectedItem.ToString () ))
            AppState.FlaggedNames.Add ( player_status.SelectedItem.ToString () );
    }

    private void adminSelectedPlayer (object sender, EventArgs e)
    {
        // Player names appear only after the timer has run, which needs server_obj, so a selected
        // item implies a server; the name is uppercased before AddAdmin.
        if (player_status.SelectedItem != null && !AppState.ApprovedNames.Contains ( player_status.SelectedItem.ToString () ))
            server_obj.AddAdmin ( player_status.SelectedItem.ToString ().ToUpperInvariant () );
    }

    private void addAlwaysAllowedAccount (object sender, EventArgs e)
    {
        // The first check compares the trimmed text as typed, the second its uppercase form:
        // typing "bob" when "BOB" is stored passes the first but is stopped by the second.
        if (!StringHelper.IsBlank ( block_account.Text ) && !AppState.ApprovedNames.Contains ( block_account.Text.Trim () ))
        {
            // While hosting, admin changes go through the server; otherwise the uppercased name
            // goes straight into ApprovedNames.
            if (server_obj != null)
                server_obj.AddAdmin ( block_account.Text.Trim ().ToUpperInvariant () );
            else if (!AppState.ApprovedNames.Contains ( block_account.Text.Trim ().ToUpperInvariant () ))
                AppState.ApprovedNames.Add ( block_account.Text.Trim ().ToUpperInvariant () );
        }
    }

    private void addBannedIP (object sender, EventArgs e)
    {
        // Banned entries are trimmed but keep their case, unlike approved names.
        if (!StringHelper.IsBlank ( block_address.Text ) && !AppState.FlaggedNames.Contains ( block_address.Text.Trim () ))
            AppState.FlaggedNames.Add ( block_address.Text.Trim () );
    }

    private void removeAllowedPlayer (object sender, EventArgs e)
    {
        // SelectedIndex -1 means nothing is selected, so the button does nothing.
        if (allowed_profile.SelectedIndex != -1)
        {
            // Mirrors addAlwaysAllowedAccount: through the server while hosting, otherwise
            // directly on the shared collection.
            if (server_obj != null)
                server_obj.RemoveAdmin ( allowed_profile.SelectedItem.ToString () );
            else
                AppState.ApprovedNames.Remove ( allowed_profile.SelectedItem.ToString () );
        }
    }

    private void removeBanned (object sender, EventArgs e)
    {
        if (banned_ip.SelectedIndex != -1)
        {
            AppState.FlaggedNames.Remove ( banned_ip.SelectedItem.ToString () );
        }
    }

    /// <summary>
    /// Handler of the hidden, disabled button; it has no effect.
    /// </summary>
    private void unusedButtonClick (object sender, EventArgs e)
    {
    }
    #endregion

    internal void CheckGameSession ()
    {
        host_status_label.Text = string.Empty;
        // A match is not started with an empty player table; the status text says so instead.
        if (server_obj.Match.players.Count == 0)
        {
            host_status_label.Text = StringTable.Get (-916652241);
            return;
        }

        // -1 stays as the game id for local games and whenever the stats call throws, since that
        // exception is swallowed and the match still starts.
        long gameId = -1L;
        if (!local_game_choice.Checked)
        {
            try
            {
                using (GameStatsClient statsClient = new GameStatsClient (StringTable.Get (-916696559), AppState.GetServiceEndpoint ()))
                {
                    gameId = statsClient.GetGameID (AppState.LogUser);
                }
            }
            catch (Exception)
            {
            }
        }

        host_game_button.Enabled = false;
        // Settings are applied again just before the start, so control edits made during the
        // countdown take effect.
        setup_server_settings ();
        server_obj.StartNewMatchLocked (gameId, (byte)255, currentMapHash);
    }

    private void serverCheckTimerTick (object sender, EventArgs e)
    {
        int i;

        // Held for the whole tick so server threads cannot change Match or its players while the
        // list is synced and the countdown runs.
        lock (server_obj.SyncRoot)
        {
            // A null Match triggers a full reset followed by a fresh host attempt, which
            // authenticates again for internet games.
            if (server_obj.Match == null)
            {
                CloseServerHosterForm (null, new EventArgs ());
                HostButtonClick (null, new EventArgs ());
                return;
            }

            // Adds the display name of any player not yet listed, whether alive or not.
            foreach (NetworkPlayer player in server_obj.Match.players.Values)
            {
                if (!player_status.Items.Contains (player.DisplayName))
                    player_status.Items.Add (player.DisplayName);
            }
            // Walks backwards so RemoveAt does not shift unvisited items: with three names,
            // removing index 2 leaves indices 1 and 0 valid. A name is kept only if some player
            // with that name IsAlive.
            for (i = player_status.Items.Count - 1; i >= 0; i--)
            {
                bool keep = false;
                foreach (NetworkPlayer player in server_obj.Match.players.Values)
                {
                    if (player.DisplayName == player_status.Items[i].ToString () && player.IsAlive)
                    {
                        keep = true;
                        break;
                    }
                }
                if (!keep)
                {
                    player_status.Items.RemoveAt (i);
                }
            }

            // The countdown only runs in the lobby phase; in any other phase command_timer holds
            // its value.
            if (server_obj.Match.phase == GamePhase.XYZ_InLobby)
            {
                if (player_status.Items.Count == 0)
                {
                    command_timer = INIT_COMMAND_TIMER;
                }
                // game_player_count is the minimum player count; with some players but fewer than
                // that, the timer neither resets nor counts down.
                if (player_status.Items.Count >= game_player_count.Value)
                {
                    // Starting at 30, the ticks see 30 down to 0 and decrement each time, so -1 is
                    // reached after 31 ticks and the match starts on the 32nd, about 32 seconds
                    // in.
                    if (command_timer < 0)
                    {
                        CheckGameSession ();
                        command_timer = INIT_COMMAND_TIMER;
                    }
                    else
                    {
                        // A server still busy once the countdown reaches 20 forces a new round:
                        // the countdown restarts at 30, the busy flag clears, RoundIndex grows by
                        // one and pending clients are dropped before round info is sent.
                        if (server_obj.IsBusy && command_timer <= 20)
                        {
                            command_timer = INIT_COMMAND_TIMER;
                            server_obj.BroadcastLockedChat (StringTable.Get (-916652201));
                            server_obj.IsBusy = false;
                            server_obj.RoundIndex++;
                            server_obj.PendingClients.Clear ();
                            server_obj.SendRoundInfo (null);
                        }
                        // The switch uses the value before this tick's decrement: 30 announces and
                        // shuffles, the even values 28 to 22 reshuffle, 20 fixes the settings or
                        // aborts, 10 and 3 reapply the settings, and 2 and 1 only broadcast.
                        switch (command_timer)
                        {
                            case 30:
                                if (avaliable_game_types.SelectedItems.Count == 0 || worlds_choice.SelectedItems.Count == 0)
                                {
                                    server_obj.BroadcastLockedChat ( StringTable.Get (-916652140) );
                                }
                                else
                                {
                                    server_obj.BroadcastLockedChat ( StringTable.Get (-916652103) );
                                    shuffleMapType ();
                                }
                                break;
                            case 22:
                            case 24:
                            case 26:
                            case 28:
                                if (worlds_choice.SelectedItems.Count > 0 && avaliable_game_types.SelectedItems.Count > 0)
                                {
                                    shuffleMapType ();
                                }
                                break;
                            case 20:
                                // Selections emptied during the countdown end hosting at 20; the
                                // return skips the decrement and the reset has already disabled
                                // the timer.
                                if (avaliable_game_types.SelectedItems.Count == 0 || worlds_choice.SelectedItems.Count == 0)
                                {
                                    CloseServerHosterForm (this, null);
                                    host_status_label.Text = StringTable.Get (-916652041);
                                    return;
                                }
                                server_obj.BroadcastLockedChat ( StringTable.Get (-916652521) );
                                setup_server_settings ();
                                break;
                            case 10:
                                server_obj.BroadcastLockedChat ( StringTable.Get (-916652477) );
                                setup_server_settings ();
                                break;
                            case 3:
                                server_obj.BroadcastLockedChat ( StringTable.Get (-916652433) );
                                setup_server_settings ();
                                break;
                            case 2:
                                server_obj.BroadcastLockedChat ( StringTable.Get (-916652408) );
                                break;
                            case 1:
                                server_obj.BroadcastLockedChat ( StringTable.Get (-916652377) );
                                break;
                        }
                        // Runs only on the path where the countdown has not finished; the start
                        // branch resets the counter instead.
                        command_timer--;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Picks a random game type and map from the selections, moving on until the map fits the game type.
    /// </summary>
    private void shuffleMapType ()
    {
        // The counts are checked by every caller before this runs, because with zero selected
        // items the indexer below throws.
        int game_type = derp.Next (avaliable_game_types.SelectedItems.Count);
        int map = derp.Next (worlds_choice.SelectedItems.Count);
        int first_game_type = game_type;
        int first_map = map;

        currentGameType = (GameMode)avaliable_game_types.SelectedItems [game_type];
        currentMapHash = ((MapInfo2)worlds_choice.SelectedItems [map]).Hash;
        // A map must fit the mode: CTF needs CanBeCTF, Siege needs CanBeSiegeMode, Spleef needs a
        // Spleef map, and Spleef maps are only for Spleef; Race maps follow the same two-way rule.
        // For example, DeathMatch on a Spleef map is rejected.
        while (currentGameType == GameMode.CaptureTheFlag && !AppState.TempArchives.Get (currentMapHash).CanBeCTF ||
            currentGameType == GameMode.SiegeMode && !AppState.TempArchives.Get (currentMapHash).CanBeSiegeMode ||
            (currentGameType == GameMode.Spleef && !AppState.TempArchives.Get (currentMapHash).CanBeSpleefMode) ||
            (currentGameType != GameMode.Spleef && AppState.TempArchives.Get (currentMapHash).CanBeSpleefMode) ||
            (currentGameType == GameMode.Race && !AppState.TempArchives.Get (currentMapHash).CanBeRaceMode) ||
            (currentGameType != GameMode.Race && AppState.TempArchives.Get (currentMapHash).CanBeRaceMode))
        {
            // Steps through the maps with wrap-around; after a full lap back to first_map, the
            // next mode is tried against every map, starting again at first_map.
            map++;
            if (map >= worlds_choice.SelectedItems.Count)
            {
                map = 0;
            }

            currentMapHash = ((MapInfo2)worlds_choice.SelectedItems [map]).Hash;

            if (map == first_map)
            {
                game_type++;
                if (game_type >= avaliable_game_types.SelectedItems.Count)
                {
                    game_type = 0;
                }
                // Every mode has been paired with every map without a match, so hosting ends with
                // a message and the current values are left at the last pair tried.
                if (game_type == first_game_type)
                {
                    host_status_label.Text = StringTable.Get (-916652350);
                    CloseServerHosterForm (null, null);
                    return;
                }
                currentGameType = (GameMode)avaliable_game_types.SelectedItems [game_type];
            }
        }
        // On success the name, AppState.NextFileId and both labels are updated and the new choice
        // is pushed to the server at once.
        currentMapName = AppState.TempArchives.Get (currentMapHash).Name;
        AppState.NextFileId = currentMapHash;
        current_set_label.Text = currentGameType.ToString ();
        worldCurrentlyBeingPlayed.Text = currentMapName;
        setup_server_settings ();
    }

    #region Server setup helpers
    private void setup_server_settings ()
    {
        // Needs server_obj to be set; the map goes to the server before the game settings.
        server_obj.SetMapLocked (currentMapHash, currentMapName);

        // These defaults stay for any field a mode's case leaves unset: SiegeMode keeps 10 CPU
        // players and scopes on, and Onslaught keeps 15 required players and 10 CPU players.
        int player_required = 15;
        int cpu_controlled = 10;
        bool big_head_mode = false;
        bool allow_third_person = false;
        bool allow_scope = true;
        int match_time_limit = 0;
        bool use_default_rules = true;

        float sim_quality = 1f;

        //Special Settings
        switch (currentGameType)
        {
            case GameMode.DeathMatch:
                player_required = (int)dm_player_count.Value;
                cpu_controlled = (int)dm_cpu_count.Value;
                allow_third_person = dm_third_person.Checked;
                allow_scope = dm_allow_scopes.Checked;
                break;
            case GameMode.TeamDeathMatch:
                player_required = (int)tdm_player_count.Value;
                cpu_controlled = (int)tdm_cpu_count.Value;
                big_head_mode = tdm_headshots.Checked;
                allow_third_person = tdm_third_person.Checked;
                allow_scope = tdm_allow_scopes.Checked;
                break;
            case GameMode.CaptureTheFlag:
                player_required = (int)ctf_player_count.Value;
                cpu_controlled = (int)ctf_cpu_count.Value;
                big_head_mode = ctf_headshots.Checked;
                allow_third_person = ctf_third_person.Checked;
                allow_scope = ctf_allow_scopes.Checked;
                match_time_limit = (int)ctf_time_limit.Value;
                break;
            case GameMode.SiegeMode:
                player_required = (int)sm_player_count.Value;
                big_head_mode = sm_headshots.Checked;
                allow_third_person = sm_third_person.Checked;
                match_time_limit = (int)sm_time_limit.Value;
                break;
            case GameMode.LavaSurvival:
                allow_third_person = ls_third_person.Checked;
                allow_scope = ls_allow_scopes.Checked;
                player_required = (int)ls_player_count.Value;
                break;
            case GameMode.Spleef:
                allow_third_person = spleef_third_person.Checked;
                player_required = (int)spleef_player_count.Value;
                cpu_controlled = (int)spleef_cpu_count.Value;
                break;
            case GameMode.Onslaught:
                allow_third_person = o_third_person.Checked;
                use_default_rules = false;
                match_time_limit = (int)o_time_limit.Value;
                // Writes into the shared DefaultInput table, and nothing here restores it, so the
                // value stays after switching to another mode.
                GlobalState.DefaultInput.TimeLimits [6] = 1000;
                break;
            case GameMode.MeteorSurvival:
                allow_third_person = meteor_third_person.Checked;
                player_required = (int)meteor_survival_player_count.Value;
                break;
        }

        // The mode's enum value, cast to a byte, indexes the per-mode DefaultInput tables;
        // player_count is passed as the overall player limit.
        byte game_type = (byte)currentGameType;
        server_obj.ApplyGameSettingsLocked (currentGameType, (int)player_count.Value, use_default_rules, player_required, cpu_controlled, match_time_limit, GlobalState.DefaultInput.ShowAmmo [game_type], big_head_mode, GlobalState.DefaultInput.EnabledByMode [game_type], GlobalState.DefaultInput.IsScoreBased [game_type], GlobalState.DefaultInput.TimeLimits [game_type], allow_third_person, allow_scope, allow_gunblade_PC.Checked, sim_quality);
    }
    #endregion Server setup helpers

    private void gameTypesSelectionChanged (object sender, EventArgs e)
    {
        // Ignores the events raised by the programmatic removals below.
        if (updating_game_types)
            return;

        // In Onslaught-only state, a user adding any other mode drops Onslaught and restores the
        // 16-player limit.
        if (onslaught_only && avaliable_game_types.SelectedItems.Count > 1)
        {
            updating_game_types = true;
            avaliable_game_types.SelectedItems.Remove (GameMode.Onslaught);
            updating_game_types = false;
            onslaught_only = false;
            player_count.Maximum = 16;
            return;
        }

        // Newly selecting Onslaught removes every other mode, walking backwards so removals do not
        // shift unvisited indices, and caps player_count at 4. A value of 16 is clamped to 4 and
        // stays there when the limit returns to 16.
        if (!onslaught_only && avaliable_game_types.SelectedItems.Contains (GameMode.Onslaught))
        {
            for (int i = avaliable_game_types.SelectedItems.Count - 1; i >= 0; i--)
            {
                updating_game_types = true;
                if ((GameMode)avaliable_game_types.SelectedItems [i] != GameMode.Onslaught)
                {
                    avaliable_game_types.SelectedItems.Remove (avaliable_game_types.SelectedItems [i]);
                }
                updating_game_types = false;
            }
            onslaught_only = true;
            player_count.Maximum = 4;
        }
    }

    #region Settings file
    /// <summary>
    /// Reads the format saveSettingsFile writes, one value per line in the same order. A failed
    /// parse still uses up its line, so later fields stay aligned. Lines written only from a given
    /// version on are read only when the file is at least that version.
    /// </summary>
    private List<string> getSelectedWorldsForFile ()
    {
        try
        {
            using (StreamReader reader = new StreamReader (Path.Combine (AppState.GetDataFolder (), StringTable.Get (-916652293))))
            {
                int version;
                int number;
                bool flag;

                // A missing or non-numeric first line, or a version above 4, gives null before any
                // control is touched, so the defaults from FormLoaded stay.
                if (!int.TryParse (reader.ReadLine (), out version) || version > 4)
                    return null;

                // Files from version 2 on were written with invariant culture; older ones are
                // parsed with the current culture.
                CultureInfo culture = version >= 2 ? CultureInfo.InvariantCulture : CultureInfo.CurrentCulture;

                // Clears the default modes so that only the modes flagged in the file end up
                // selected.
                avaliable_game_types.SelectedIndices.Clear ();
                game_name.Text = reader.ReadLine ();
                game_pw.Text = reader.ReadLine ();
                // Only FileNotFoundException is caught, so an index or number outside a control's
                // range throws ArgumentOutOfRangeException out of this method.
                if (int.TryParse (reader.ReadLine (), NumberStyles.Any, culture, out number))
                    server_host_ip_choice.SelectedIndex = number;
                if (bool.TryParse (reader.ReadLine (), out flag))
                    local_game_choice.Checked = flag;
                failsafe_user_t.Text = reader.ReadLine ();
                // From version 4 the password line is Base64 of data protected for the current
                // Windows user; another user's file makes Unprotect throw CryptographicException.
                failsafe_password.Text = version >= 4 ? Encoding.UTF8.GetString (ProtectedData.Unprotect (Convert.FromBase64String (reader.ReadLine ()), null, DataProtectionScope.CurrentUser)) : reader.ReadLine ();
                if (int.TryParse (reader.ReadLine (), NumberStyles.Any, culture, out number))
                    game_player_count.Value = number;
                if (int.TryParse (reader.ReadLine (), NumberStyles.Any, culture, out number))
                    player_count.Value = number;
                // The gunblade line exists only from version 2; older files go straight to the
                // first mode flag.
                if (version >= 2 && bool.TryParse (reader.ReadLine (), out flag))
                    allow_gunblade_PC.Checked = flag;

                // Death match
                if (bool.TryParse (reader.ReadLine (), out flag) && flag)
                    avaliable_game_types.SelectedItems.Add (avaliable_game_types.Items [0]);
                if (int.TryParse (reader.ReadLine (), NumberStyles.Any, culture, out number))
                    dm_player_count.Value = number;
                if (int.TryParse (reader.ReadLine (), NumberStyles.Any, culture, out number))
                    dm_cpu_count.Value = number;
                if (bool.TryParse (reader.ReadLine (), out flag))
                    dm_third_person.Checked = flag;
                if (bool.TryParse (reader.ReadLine (), out flag))
                    dm_allow_scopes.Checked = flag;

                // Team death match
                if (bool.TryParse (reader.ReadLine (), out flag) && flag)
                    avaliable_game_types.SelectedItems.Add (avaliable_game_types.Items [1]);
                if (int.TryParse (reader.ReadLine (), NumberStyles.Any, culture, out number))
                    tdm_player_count.Value = number;
                if (int.TryParse (reader.ReadLine (), NumberStyles.Any, culture, out number))
                    tdm_cpu_count.Value = number;
                if (bool.TryParse (reader.ReadLine (), out flag))
                    tdm_headshots.Checked = flag;
                if (bool.TryParse (reader.ReadLine (), out flag))
                    tdm_third_person.Checked = flag;
                if (bool.TryParse (reader.ReadLine (), out flag))
                    tdm_allow_scopes.Checked = flag;

                // Capture the flag
                if (bool.TryParse (reader.ReadLine (), out flag) && flag)
                    avaliable_game_types.SelectedItems.Add (avaliable_game_types.Items [2]);
                if (int.TryParse (reader.ReadLine (), NumberStyles.Any, culture, out number))
                    ctf_player_count.Value = number;
                if (int.TryParse (reader.ReadLine (), NumberStyles.Any, culture, out number))
                    ctf_cpu_count.Value = number;
                if (bool.TryParse (reader.ReadLine (), out flag))
                    ctf_headshots.Checked = flag;
                if (bool.TryParse (reader.ReadLine (), out flag))
                    ctf_third_person.Checked = flag;
                if (bool.TryParse (reader.ReadLine (), out flag))
                    ctf_allow_scopes.Checked = flag;
                // Time limit lines exist from version 1; version 0 files have no line here, so
                // none is read.
                if (version >= 1 && int.TryParse (reader.ReadLine (), NumberStyles.Any, culture, out number))
                    ctf_time_limit.Value = number;

                // The blocks for items 3 and 4 carry the ls_ and then the sm_ controls, matching
                // the order saveSettingsFile writes them in.
                if (bool.TryParse (reader.ReadLine (), out flag) && flag)
                    avaliable_game_types.SelectedItems.Add (avaliable_game_types.Items [3]);
                if (int.TryParse (reader.ReadLine (), NumberStyles.Any, culture, out number))
                    ls_player_count.Value = number;
                if (bool.TryParse (reader.ReadLine (), out flag))
                    ls_third_person.Checked = flag;
                if (bool.TryParse (reader.ReadLine (), out flag))
                    ls_allow_scopes.Checked = flag;

                if (bool.TryParse (reader.ReadLine (), out flag) && flag)
                    avaliable_game_types.SelectedItems.Add (avaliable_game_types.Items [4]);
                if (bool.TryParse (reader.ReadLine (), out flag))
                    sm_headshots.Checked = flag;
                if (bool.TryParse (reader.ReadLine (), out flag))
                    sm_third_person.Checked = flag;
                if (version >= 1 && int.TryParse (reader.ReadLine (), NumberStyles.Any, culture, out number))
                    sm_time_limit.Value = number;

                // Spleef
                if (bool.TryParse (reader.ReadLine (), out flag) && flag)
                    avaliable_game_types.SelectedItems.Add (avaliable_game_types.Items [5]);
                if (int.TryParse (reader.ReadLine (), NumberStyles.Any, culture, out number))
                    spleef_player_count.Value = number;
                if (int.TryParse (reader.ReadLine (), NumberStyles.Any, culture, out number))
                    spleef_cpu_count.Value = number;
                if (bool.TryParse (reader.ReadLine (), out flag))
                    spleef_third_person.Checked = flag;

                // Onslaught
                if (bool.TryParse (reader.ReadLine (), out flag) && flag)
                    avaliable_game_types.SelectedItems.Add (avaliable_game_types.Items [6]);
                if (bool.TryParse (reader.ReadLine (), out flag))
                    o_third_person.Checked = flag;
                if (version >= 1 && int.TryParse (reader.ReadLine (), NumberStyles.Any, culture, out number))
                    o_time_limit.Value = number;

                // Meteor survival
                if (version >= 3)
                {
                    if (bool.TryParse (reader.ReadLine (), out flag) && flag)
                        avaliable_game_types.SelectedItems.Add (avaliable_game_types.Items [7]);
                    if (int.TryParse (reader.ReadLine (), NumberStyles.Any, culture, out number))
                        meteor_survival_player_count.Value = number;
                    if (bool.TryParse (reader.ReadLine (), out flag))
                        meteor_third_person.Checked = flag;
                }

                // Every remaining line is a world name; an empty tail gives an empty list, not
                // null, so no world is selected.
                List<string> worlds = new List<string> ();
                while (!reader.EndOfStream)
                {
                    worlds.Add (reader.ReadLine ());
                }
                return worlds;
            }
        }
        catch (FileNotFoundException)
        {
            // No file yet gives null, and FormLoaded then selects every world.
            return null;
        }
    }

    private void saveSettingsFile ()
    {
        // Overwrites the file in full each time, always in version 4 layout with invariant-culture
        // numbers.
        using (StreamWriter writer = new StreamWriter (Path.Combine (AppState.GetDataFolder (), StringTable.Get (-916652293))))
        {
            writer.WriteLine (4.ToString (CultureInfo.InvariantCulture));
            writer.WriteLine (game_name.Text);
            writer.WriteLine (game_pw.Text);
            writer.WriteLine (server_host_ip_choice.SelectedIndex.ToString (CultureInfo.InvariantCulture));
            // WriteLine(bool) writes "True" or "False", which bool.TryParse reads back.
            writer.WriteLine (local_game_choice.Checked);
            writer.WriteLine (failsafe_user_t.Text);
            // Protected for the current Windows user with no extra entropy;
            // getSelectedWorldsForFile reverses this for version 4 files.
            writer.WriteLine (Convert.ToBase64String (ProtectedData.Protect (Encoding.UTF8.GetBytes (failsafe_password.Text), null, DataProtectionScope.CurrentUser)));
            writer.WriteLine (game_player_count.Value.ToString (CultureInfo.InvariantCulture));
            writer.WriteLine (player_count.Value.ToString (CultureInfo.InvariantCulture));
            writer.WriteLine (allow_gunblade_PC.Checked);

            writer.WriteLine (avaliable_game_types.SelectedItems.Contains (avaliable_game_types.Items [0]));
            writer.WriteLine (dm_player_count.Value.ToString (CultureInfo.InvariantCulture));
            writer.WriteLine (dm_cpu_count.Value.ToString (CultureInfo.InvariantCulture));
            writer.WriteLine (dm_third_person.Checked);
            writer.WriteLine (dm_allow_scopes.Checked);

            writer.WriteLine (avaliable_game_types.SelectedItems.Contains (avaliable_game_types.Items [1]));
            writer.WriteLine (tdm_player_count.Value.ToString (CultureInfo.InvariantCulture));
            writer.WriteLine (tdm_cpu_count.Value.ToString (CultureInfo.InvariantCulture));
            writer.WriteLine (tdm_headshots.Checked);
            writer.WriteLine (tdm_third_person.Checked);
            writer.WriteLine (tdm_allow_scopes.Checked);

            writer.WriteLine (avaliable_game_types.SelectedItems.Contains (avaliable_game_types.Items [2]));
            writer.WriteLine (ctf_player_count.Value.ToString (CultureInfo.InvariantCulture));
            writer.WriteLine (ctf_cpu_count.Value.ToString (CultureInfo.InvariantCulture));
            writer.WriteLine (ctf_headshots.Checked);
            writer.WriteLine (ctf_third_person.Checked);
            writer.WriteLine (ctf_allow_scopes.Checked);
            writer.WriteLine (ctf_time_limit.Value.ToString (CultureInfo.InvariantCulture));

            writer.WriteLine (avaliable_game_types.SelectedItems.Contains (avaliable_game_types.Items [3]));
            writer.WriteLine (ls_player_count.Value.ToString (CultureInfo.InvariantCulture));
            writer.WriteLine (ls_third_person.Checked);
            writer.WriteLine (ls_allow_scopes.Checked);

            writer.WriteLine (avaliable_game_types.SelectedItems.Contains (avaliable_game_types.Items [4]));
            writer.WriteLine (sm_headshots.Checked);
            writer.WriteLine (sm_third_person.Checked);
            writer.WriteLine (sm_time_limit.Value.ToString (CultureInfo.InvariantCulture));

            writer.WriteLine (avaliable_game_types.SelectedItems.Contains (avaliable_game_types.Items [5]));
            writer.WriteLine (spleef_player_count.Value.ToString (CultureInfo.InvariantCulture));
            writer.WriteLine (spleef_cpu_count.Value.ToString (CultureInfo.InvariantCulture));
            writer.WriteLine (spleef_third_person.Checked);

            writer.WriteLine (avaliable_game_types.SelectedItems.Contains (avaliable_game_types.Items [6]));
            writer.WriteLine (o_third_person.Checked);
            writer.WriteLine (o_time_limit.Value.ToString (CultureInfo.InvariantCulture));

            writer.WriteLine (avaliable_game_types.SelectedItems.Contains (avaliable_game_types.Items [7]));
            writer.WriteLine (meteor_survival_player_count.Value.ToString (CultureInfo.InvariantCulture));
            writer.WriteLine (meteor_third_person.Checked);

            // World names come last, one per line, because the reader treats everything after the
            // fixed fields as names.
            foreach (object world in worlds_choice.SelectedItems)
            {
                writer.WriteLine (((FileEntry)world).Name);
            }
        }
    }
    #endregion Settings file
}
