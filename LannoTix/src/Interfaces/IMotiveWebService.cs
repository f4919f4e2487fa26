/*
 * Fetches Motive records, either all of them or by an lmd DateTime and a count.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models.Db;

namespace LannoTix.Interfaces
{
  public interface IMotiveWebService: IWebServiceBase
  {
    Task<IEnumerable<Motive>> Get();
    Task<IEnumerable<Motive>> Get(DateTime lmd, int count);
  }
}
