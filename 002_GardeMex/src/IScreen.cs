namespace GardeMex
{
    /// <summary>
    /// A screen RootForm switches to: Initialize once after all screens exist, then on each switch
    /// HideScreen (old), ShowScreen, UpdateScreen(true), EnableActionButtons.
    /// </summary>
    public interface IScreen
    {
        void Initialize(AppContext context);
        void ShowScreen();
        void HideScreen();
        void UpdateScreen(bool isSwitching);
        void EnableActionButtons();
        void DisableActionButtons();
    }
}
