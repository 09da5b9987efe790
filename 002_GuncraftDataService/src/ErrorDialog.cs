using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// The crash window: shows the unhandled exception and can send the session log (LogUploader.SendReport),
/// whose upload progress it shows; LogUploader closes it when the upload ends.
/// </summary>
public sealed class ErrorDialog : Form {

	readonly ProgressBar progressBar = new ProgressBar();

	public ErrorDialog(Exception exception) {
		TextBox detailsTextBox = new TextBox();
		Button sendButton = new Button();
		Button closeButton = new Button();
		this.SuspendLayout();

		detailsTextBox.Location = new Point(12, 12);
		detailsTextBox.Multiline = true;
		detailsTextBox.ReadOnly = true;
		detailsTextBox.ScrollBars = ScrollBars.Both;
		detailsTextBox.Size = new Size(460, 260);
		detailsTextBox.Text = exception.ToString();

		this.progressBar.Location = new Point(12, 280);
		this.progressBar.Size = new Size(460, 20);

		sendButton.Location = new Point(278, 310);
		sendButton.Size = new Size(94, 24);
		sendButton.Text = ResourceStrings.ResolveString(474024992);
		sendButton.Click += delegate(object sender, EventArgs e) {
			sendButton.Enabled = false;
			LogUploader.SendReport(this);
		};

		closeButton.Location = new Point(378, 310);
		closeButton.Size = new Size(94, 24);
		closeButton.Text = ResourceStrings.ResolveString(474025784);
		closeButton.Click += delegate(object sender, EventArgs e) {
			Close();
		};

		this.ClientSize = new Size(484, 346);
		this.Controls.Add(detailsTextBox);
		this.Controls.Add(this.progressBar);
		this.Controls.Add(sendButton);
		this.Controls.Add(closeButton);
		this.FormBorderStyle = FormBorderStyle.FixedSingle;
		this.Text = ResourceStrings.ResolveString(474058880);
		this.ResumeLayout(false);
	}

	internal ProgressBar GetProgressBar() {
		return this.progressBar;
	}
}
