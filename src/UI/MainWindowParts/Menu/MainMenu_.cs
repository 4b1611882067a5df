namespace Syteto.SQLTester.UI.MainWindowParts.Menu
{
    /// <summary>
    /// Controller of the main menu; MainMenu.xaml binds nothing, so it holds nothing.
    /// </summary>
    public class MainMenu_ : UIControllerBase
    {
    }
}
