/*
 * Runs a callback once enough taps arrive in quick succession. A gap longer than maxClickSpacing
 * restarts the streak, and firing resets the count to zero.
 */
namespace Veltenex.Mobile.Core.ViewModels.Dashboard;

public class ClickStreakMachine
{
    private readonly int requiredClicksCount;
    private readonly TimeSpan maxClickSpacing;
    private readonly Action action;
    private int clickStreak;
    private DateTime lastClickedAt = DateTime.MinValue;

    public ClickStreakMachine(int requiredClicksCount, TimeSpan maxClickSpacing, Action action)
    {
        this.requiredClicksCount = requiredClicksCount;
        this.maxClickSpacing = maxClickSpacing;
        this.action              = action;
    }


    public void TriggerClick()
    {
        var currentDateTime = DateTime.Now;
        // First click
        if (clickStreak == 0)
        {
            // A fresh streak is counted here and again below, so n taps give n+1. With
            // requiredClicksCount 5 the counts go 2 to 6, and the fifth tap fires.
            clickStreak++;
            lastClickedAt = currentDateTime;
        }

        // Check if the last click is not too long ago
        if (currentDateTime - lastClickedAt > maxClickSpacing)
        {
            clickStreak = 1;
            lastClickedAt = currentDateTime;
        }
        
        clickStreak++;
        lastClickedAt = currentDateTime;

        if (clickStreak > requiredClicksCount)
        {
            action?.Invoke();
            clickStreak = 0;
        }
    }
}
