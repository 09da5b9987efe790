// One line of IRC chat: who sent it (null for a notice) and what was said.
internal sealed class ChatMessage {
    private readonly int id;
    private readonly string sender;
    private readonly string text;
    private readonly ChatKind kind;

    internal ChatMessage(int id, string sender, string text, ChatKind kind) {
        this.id = id;
        this.sender = sender;
        this.text = text;
        this.kind = kind;
    }

    internal string GetSender() {
        return sender;
    }

    internal string GetText() {
        return text;
    }
}
