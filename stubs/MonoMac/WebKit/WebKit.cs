// Stands in for the MonoMac library's MonoMac.WebKit namespace, which the program imports but
// from which it calls nothing.
namespace MonoMac.WebKit
{
	static class Namespace
	{
	}
}
