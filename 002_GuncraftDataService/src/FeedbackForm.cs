/*
 * A feedback dialog that closes itself after a ten-second countdown unless the user types in
 * either box. Send writes the message and contact text as raw UTF-16 to a temporary file, uploads
 * it, then deletes it. Clicking a link opens its URL and closes the dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Net;
using System.IO;

public sealed class FeedbackForm : Form {

	readonly Uri uploadUri = new Uri(ResourceStrings.ResolveString(474076908));

	/// <summary>
	/// Decremented once per timer tick; the form is disposed when it reaches zero.
	/// </summary>
	int secondsLeft = 10;

	IContainer components;

	TextBox messageTextBox;

	Label messageLabel;

	Button sendButton;

	Label countdownLabel;

	LinkLabel firstLinkLabel;

	Timer closeTimer;

	Label titleLabel;

	Label contactLabel;

	TextBox contactTextBox;

	Button cancelButton;

	Label noteLabel;

	Label infoLabel;

	LinkLabel secondLinkLabel;

	LinkLabel thirdLinkLabel;

	/// <summary>
	/// Once set it is never cleared, so the countdown cannot restart.
	/// </summary>
	bool hasInput;

	WebClient webClient;

	public FeedbackForm() {
		InitializeComponent();
		
		// Link(start, length, data) turns that character range of the label text into a link, and
		// OnLinkClicked reads the data as the URL to open.
		firstLinkLabel.Links.Add(new LinkLabel.Link(37, 6, ResourceStrings.ResolveString(474025107)));
		
		thirdLinkLabel.Links.Add(new LinkLabel.Link(27, 9, ResourceStrings.ResolveString(474043414)));

		secondLinkLabel.Links.Add(new LinkLabel.Link(34, 16, ResourceStrings.ResolveString(474044026)));
	}

	protected override void Dispose(bool disposing) {
		if (disposing && this.components != null) {
			this.components.Dispose();
		}

		base.Dispose(disposing);
	}

	void InitializeComponent() {
		this.components = new Container();
		System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(FeedbackForm));
		this.messageTextBox = new TextBox();
		this.messageLabel = new Label();
		this.sendButton = new Button();
		this.countdownLabel = new Label();
		this.firstLinkLabel = new LinkLabel();
		this.closeTimer = new Timer(this.components);
		this.titleLabel = new Label();
		this.contactLabel = new Label();
		this.contactTextBox = new TextBox();
		this.cancelButton = new Button();
		this.noteLabel = new Label();
		this.infoLabel = new Label();
		this.secondLinkLabel = new LinkLabel();
		this.thirdLinkLabel = new LinkLabel();
		this.SuspendLayout();

		this.messageTextBox.Location = new System.Drawing.Point(15, 143);
		this.messageTextBox.Multiline = true;
		this.messageTextBox.Name = ResourceStrings.ResolveString(474025145);
		this.messageTextBox.Size = new System.Drawing.Size(370, 174);
		this.messageTextBox.TabIndex = 0;
		this.messageTextBox.TextChanged += delegate(object sender, EventArgs e) {
			UpdateInputState();
		};

		this.messageLabel.AutoSize = true;
		this.messageLabel.Location = new System.Drawing.Point(12, 127);
		this.messageLabel.Name = ResourceStrings.ResolveString(474025044);
		this.messageLabel.Size = new System.Drawing.Size(209, 13);
		this.messageLabel.TabIndex = 1;
		this.messageLabel.Text = ResourceStrings.ResolveString(474025056);

		this.sendButton.Enabled = false;
		this.sendButton.Location = new System.Drawing.Point(288, 415);
		this.sendButton.Name = ResourceStrings.ResolveString(474024983);
		this.sendButton.Size = new System.Drawing.Size(94, 24);
		this.sendButton.TabIndex = 2;
		this.sendButton.Text = ResourceStrings.ResolveString(474024992);
		this.sendButton.UseVisualStyleBackColor = true;
		this.sendButton.Click += delegate(object sender, EventArgs e) {
			if (TextUtility.IsBlank(this.messageTextBox.Text)) {
				Dispose();
				return;
			}
			DateTime now;
			string filePath = Path.GetTempPath() + ResourceStrings.ResolveString(474024170) + GameSession.GetPreferredName() + string.Format(ResourceStrings.ResolveString(474024178), (now = DateTime.Now).Ticks);

			FileStream stream = File.Open(filePath, FileMode.OpenOrCreate, FileAccess.Write);

			byte[] bytes = new byte[messageTextBox.Text.Length * sizeof(char)];
			Buffer.BlockCopy(messageTextBox.Text.ToCharArray(), 0, bytes, 0, bytes.Length);
			stream.Write(bytes, 0, bytes.Length);

			bytes = new byte[(9 + contactTextBox.Text.Length) * sizeof(char)];
			Buffer.BlockCopy((ResourceStrings.ResolveString(474024074) + contactTextBox.Text).ToCharArray(), 0, bytes, 0, bytes.Length);
			stream.Write(bytes, 0, bytes.Length);

			stream.Close();

			webClient = new WebClient();
			webClient.UseDefaultCredentials = true;

			try {
				webClient.UploadFile(uploadUri, filePath);
			} catch (WebException) {
			} finally {
				webClient.Dispose();
				File.Delete(filePath);
			}

			Close();
		};

		this.countdownLabel.AutoSize = true;
		this.countdownLabel.Font = new System.Drawing.Font(ResourceStrings.ResolveString(474022665), 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
		this.countdownLabel.Location = new System.Drawing.Point(9, 25);
		this.countdownLabel.Name = ResourceStrings.ResolveString(474025020);
		this.countdownLabel.Size = new System.Drawing.Size(273, 15);
		this.countdownLabel.TabIndex = 3;
		this.countdownLabel.Text = ResourceStrings.ResolveString(474025929);

		this.firstLinkLabel.AutoSize = true;
		this.firstLinkLabel.Location = new System.Drawing.Point(15, 101);
		this.firstLinkLabel.Name = ResourceStrings.ResolveString(474025978);
		this.firstLinkLabel.Size = new System.Drawing.Size(206, 13);
		this.firstLinkLabel.TabIndex = 4;
		this.firstLinkLabel.TabStop = true;
		this.firstLinkLabel.Text = ResourceStrings.ResolveString(474025872);
		this.firstLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(OnLinkClicked);

		this.closeTimer.Enabled = true;
		this.closeTimer.Interval = 1000;
		this.closeTimer.Tick += delegate(object sender, EventArgs e) {
			--secondsLeft;
			if (secondsLeft == 0) {
				Dispose();
			} else if (secondsLeft == 1) {
				this.countdownLabel.Text = string.Format(ResourceStrings.ResolveString(474024207), secondsLeft);
			} else {
				this.countdownLabel.Text = string.Format(ResourceStrings.ResolveString(474024248), secondsLeft);
			}
		};

		this.titleLabel.AutoSize = true;
		this.titleLabel.Font = new System.Drawing.Font(ResourceStrings.ResolveString(474022665), 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
		this.titleLabel.Location = new System.Drawing.Point(9, 9);
		this.titleLabel.Name = ResourceStrings.ResolveString(474025794);
		this.titleLabel.Size = new System.Drawing.Size(157, 16);
		this.titleLabel.TabIndex = 5;
		this.titleLabel.Text = ResourceStrings.ResolveString(474025820);

		this.contactLabel.AutoSize = true;
		this.contactLabel.Location = new System.Drawing.Point(15, 323);
		this.contactLabel.Name = ResourceStrings.ResolveString(474025840);
		this.contactLabel.Size = new System.Drawing.Size(80, 13);
		this.contactLabel.TabIndex = 6;
		this.contactLabel.Text = ResourceStrings.ResolveString(474025729);

		this.contactTextBox.Location = new System.Drawing.Point(101, 323);
		this.contactTextBox.Name = ResourceStrings.ResolveString(474025752);
		this.contactTextBox.Size = new System.Drawing.Size(284, 20);
		this.contactTextBox.TabIndex = 7;
		this.contactTextBox.TextChanged += delegate(object sender, EventArgs e) {
			UpdateInputState();
		};

		this.cancelButton.Location = new System.Drawing.Point(188, 416);
		this.cancelButton.Name = ResourceStrings.ResolveString(474025768);
		this.cancelButton.Size = new System.Drawing.Size(94, 23);
		this.cancelButton.TabIndex = 8;
		this.cancelButton.Text = ResourceStrings.ResolveString(474025784);
		this.cancelButton.UseVisualStyleBackColor = true;
		this.cancelButton.Click += delegate(object sender, EventArgs e) {
			Close();
		};

		this.noteLabel.AutoSize = true;
		this.noteLabel.Font = new System.Drawing.Font(ResourceStrings.ResolveString(474022665), 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
		this.noteLabel.Location = new System.Drawing.Point(15, 346);
		this.noteLabel.Name = ResourceStrings.ResolveString(474022700);
		this.noteLabel.Size = new System.Drawing.Size(373, 13);
		this.noteLabel.TabIndex = 9;
		this.noteLabel.Text = ResourceStrings.ResolveString(474025676);

		this.infoLabel.Location = new System.Drawing.Point(15, 369);
		this.infoLabel.Name = ResourceStrings.ResolveString(474025611);
		this.infoLabel.Size = new System.Drawing.Size(364, 43);
		this.infoLabel.TabIndex = 13;
		this.infoLabel.Text = ResourceStrings.ResolveString(474025624);

		this.secondLinkLabel.AutoSize = true;
		this.secondLinkLabel.Location = new System.Drawing.Point(15, 75);
		this.secondLinkLabel.Name = ResourceStrings.ResolveString(474024386);
		this.secondLinkLabel.Size = new System.Drawing.Size(237, 13);
		this.secondLinkLabel.TabIndex = 14;
		this.secondLinkLabel.TabStop = true;
		this.secondLinkLabel.Text = ResourceStrings.ResolveString(474024422);
		this.secondLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(OnLinkClicked);

		this.thirdLinkLabel.AutoSize = true;
		this.thirdLinkLabel.Location = new System.Drawing.Point(15, 51);
		this.thirdLinkLabel.Name = ResourceStrings.ResolveString(474024351);
		this.thirdLinkLabel.Size = new System.Drawing.Size(179, 13);
		this.thirdLinkLabel.TabIndex = 15;
		this.thirdLinkLabel.TabStop = true;
		this.thirdLinkLabel.Text = ResourceStrings.ResolveString(474024372);
		this.thirdLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(OnLinkClicked);

		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.ClientSize = new System.Drawing.Size(398, 447);
		this.Controls.Add(this.thirdLinkLabel);
		this.Controls.Add(this.secondLinkLabel);
		this.Controls.Add(this.infoLabel);
		this.Controls.Add(this.noteLabel);
		this.Controls.Add(this.cancelButton);
		this.Controls.Add(this.contactTextBox);
		this.Controls.Add(this.contactLabel);
		this.Controls.Add(this.titleLabel);
		this.Controls.Add(this.firstLinkLabel);
		this.Controls.Add(this.countdownLabel);
		this.Controls.Add(this.sendButton);
		this.Controls.Add(this.messageLabel);
		this.Controls.Add(this.messageTextBox);
		this.FormBorderStyle = FormBorderStyle.FixedSingle;
		this.Icon = ((Icon)(resources.GetObject(ResourceStrings.ResolveString(474074986))));
		this.Name = ResourceStrings.ResolveString(474024287);
		this.Text = ResourceStrings.ResolveString(474024298);
		this.Load += delegate(object sender, EventArgs e) {
		};
		this.ResumeLayout(false);
		this.PerformLayout();
	}

	void UpdateInputState() {
		// Only a non-empty message enables Send, although contact text alone also stops the
		// countdown.
		this.sendButton.Enabled = (this.messageTextBox.Text != string.Empty);

		if (hasInput) {
			return;
		}

		if (messageTextBox.Text != string.Empty || contactTextBox.Text != string.Empty) {
			hasInput = true;

			closeTimer.Enabled = false;
			countdownLabel.Visible = false;
		}
	}

	void OnLinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
		GameContext.OpenUrl((string)e.Link.LinkData);

		Dispose();
	}
}
