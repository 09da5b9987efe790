/*
 * Pairs an IRC session with its target; outside code can read both, but only this class can set
 * them.
 */
using Floe.Net;


sealed class IrcConnectionState
{
    private IrcSession session;
    private IrcTarget target;

    internal IrcSession GetSession()
    {
        return session;
    }
    private void SetSession(IrcSession value)
    {
        session = value;
    }
    internal IrcTarget GetTarget()
    {
        return target;
    }
    private void SetTarget(IrcTarget value)
    {
        target = value;
    }
}
