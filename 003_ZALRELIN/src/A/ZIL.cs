namespace A
{
    public enum ZIL
    {
        I = 0,
        BB = 1,
        ReadWrite = 2,
        Begin = 3,
        SE = 4,
        Read = 5,
        Read_Write = 6,
        Write = 7,
        Create = 8,
        Open = 9,
    }
}
