public enum Blocks
{
    empty,
    wall
}
