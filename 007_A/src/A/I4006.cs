namespace A
{
	public delegate void CAN(object sender, DAN e);
}
