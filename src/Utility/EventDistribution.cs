namespace Syteto.SQLTester.Utility
{
    /// <summary>
    /// Handler signature for subscribed events carrying EventDetailsArgs.
    /// </summary>
    public delegate void SubscribedEventDelegate(object sender, EventDetailsArgs e);
}
