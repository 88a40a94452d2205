public class Cell
{
    public int Type;
    public Cell Down;
}
