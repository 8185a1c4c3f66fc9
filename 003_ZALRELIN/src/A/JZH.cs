namespace A
{
    public enum JZH
    {
        I = 0,
        All = 1,
        Contact = 2,
        All_subscribed = 3,
        MG = 4,
        NG = 5,
    }
}
