/// <summary>
/// Holds one spin's wager: lines, per-reel bet and a gold cap, with Reset restoring the defaults.
/// </summary>
public class BetRequest
{
    public int lines = 1;

    public int gold = 0;
    public int bet = 0;

    public void Reset()
    {
        lines = 1;
        gold = 0;
        bet = 0;
    }
}
