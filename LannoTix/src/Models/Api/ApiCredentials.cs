/*
 * Holds the login and password passed to the constructor. The constructor leaves Token unset, so
 * it stays null until something assigns it.
 */
using LannoTix.Interfaces;
using LannoTix.Services;
using Newtonsoft.Json;

namespace LannoTix.Models.Api
{
	public class ApiCredentials
	{
		public ApiCredentials(string login, string password)
		{
			Login = login;
			Password = password;
		}

		public string Token { get; set; }
		public string Login { get; set; }
		public string Password { get; set; }
	}
}
