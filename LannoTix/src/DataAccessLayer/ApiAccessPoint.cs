/*
 * Names three API access points: Error, Contact and Account.
 */
namespace LannoTix.DataAccessLayer
{
  public enum ApiAccessPoint
  {
    Error,
    Contact,
    Account
  }
}
