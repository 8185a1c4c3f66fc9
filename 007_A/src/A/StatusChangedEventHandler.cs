namespace A
{
	public delegate void StatusChangedEventHandler(object sender, StatusChangedEventArgs e);
}
