using System;
using System.Security.Cryptography;

namespace GARLAVEX.RetailFramework
{
	/// <summary>
	/// Encrypts data with the Windows data protection API (ProtectedData), for the machine or for
	/// the current user, with an optional entropy.
	/// </summary>
	public class DataProtector
	{
		public enum Store
		{
			USE_MACHINE_STORE,
			USE_USER_STORE
		}

		private readonly DataProtectionScope scope;

		public DataProtector(Store store)
		{
			scope = store == Store.USE_MACHINE_STORE ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser;
		}

		public byte[] Encrypt(byte[] plainText, byte[] optionalEntropy)
		{
			return ProtectedData.Protect(plainText, optionalEntropy, scope);
		}

		public byte[] Decrypt(byte[] cipherText, byte[] optionalEntropy)
		{
			return ProtectedData.Unprotect(cipherText, optionalEntropy, scope);
		}
	}
}
