namespace A
{
	public delegate void CAN(object sender, StatusChangedEventArgs e);
}
