namespace MobileTrans
{
}
