/*
 * Implementers accept an untyped state object, switch language by string, and expose two area
 * controls.
 */
namespace Setup.Bootstrapper
{
    public interface ISwitchable {
        void UtilizeState(object state);
        void ChangeLanguage(string strLanguage);
        ChangeLangArea ControlChangeLangArea { get; }
        NavigateArea ControlNavigateArea { get; }
    }
}
