/*
 * REST contract that posts a username and password and returns a LoginResponseDTO asynchronously.
 */
using System.Threading.Tasks;
using Mobile.Core.Interfaces;
using LannoTix.Models.Dto;

namespace LannoTix.Interfaces
{
  public interface IAuthService : IRestService
  {
    Task<LoginResponseDTO> Post(string username, string password);
  }
}
