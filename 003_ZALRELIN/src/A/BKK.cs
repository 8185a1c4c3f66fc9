namespace A
{
    /// <summary>
    /// Completion callback of the tasks that MMK stands for.
    /// </summary>
    public delegate void BKK(object sender, CKK e);
}
