namespace A
{
    public delegate void BVD(CBI connection);
}
