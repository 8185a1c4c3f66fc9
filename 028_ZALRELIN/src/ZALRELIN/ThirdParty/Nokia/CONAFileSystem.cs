using System.Security;


namespace ZALRELIN.ThirdParty.Nokia
{
}
