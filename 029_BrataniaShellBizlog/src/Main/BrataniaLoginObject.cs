/*
 * A login stored for a service, kept through the object model: each property maps to a column
 * through the factory's descriptors. DecryptPassword converts to and from the stored Password on
 * every access. ModifyLogin and ModifyEdiLogin each change fields inside their own transaction
 * scope and commit it. ModifyPortalLogin reuses ModifyLogin and keeps the current service name.
 * BrataniaSharedManagerObject finds these records by ServiceName and signs portal calls with Login
 * and the clear password.
 */
using System;
using Bratania.Shell.Model.Shared;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Meta;

namespace Bratania.Shell.Bizlog.Main
{
	/// <summary>
	/// A login stored for a service. Password holds the password as stored (Base64 of its UTF-8
	/// text); DecryptPassword is its clear text.
	/// </summary>
	[Serializable]
	public sealed class BrataniaLoginObject : BrataniaObject, BrataniaLogin
	{
		private BrataniaLoginObject(Factory factory, UbiMainManager mainManager)
			: base(factory, mainManager)
		{
		}

		private BrataniaLoginModel Model
		{
			get { return (BrataniaLoginModel)GetFactory(); }
		}

		public string SBMId
		{
			get { return StringPropertyValue(Model.SBMIdProperty); }
			set { SetStringPropertyValue(Model.SBMIdProperty, value); }
		}

		public string ServiceName
		{
			get { return StringPropertyValue(Model.ServiceNameProperty); }
			set { SetStringPropertyValue(Model.ServiceNameProperty, value); }
		}

		public string Login
		{
			get { return StringPropertyValue(Model.LoginProperty); }
			set { SetStringPropertyValue(Model.LoginProperty, value); }
		}

		public string DecryptPassword
		{
			// The stored text is decoded on every read: for example, "YWJj" gives "abc". A stored
			// value that is not valid Base64 makes FromBase64String throw FormatException.
			get { return Password == null ? null : System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(Password)); }
			// Setting null clears Password instead of encoding anything.
			set { Password = value == null ? null : Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(value)); }
		}

		public string Seed
		{
			get { return StringPropertyValue(Model.SeedProperty); }
			set { SetStringPropertyValue(Model.SeedProperty, value); }
		}

		public UbiDate ExpirationDate
		{
			get { return (UbiDate)GetPropertyValue(Model.ExpirationDateProperty); }
			set { SetPropertyValue(Model.ExpirationDateProperty, value); }
		}

		public bool KeepPassword
		{
			get { return BooleanPropertyValue(Model.KeepPasswordProperty); }
			set { SetBooleanPropertyValue(Model.KeepPasswordProperty, value); }
		}

		public string Password
		{
			get { return StringPropertyValue(Model.PasswordProperty); }
			set { SetStringPropertyValue(Model.PasswordProperty, value); }
		}

		public string User
		{
			get { return StringPropertyValue(Model.UserProperty); }
			set { SetStringPropertyValue(Model.UserProperty, value); }
		}

		public void ModifyPortalLogin(string loginName, string password, bool keepPassword)
		{
			// The current ServiceName is passed back in, so only the login, the password and
			// KeepPassword change.
			ModifyLogin(ServiceName, loginName, password, keepPassword);
		}

		public void ModifyLogin(string serviceName, string login, string pwd, bool keep)
		{
			// Commit is reached only after all four assignments have succeeded, so they are
			// committed together.
			using (UbiTransactionScope scope = new UbiTransactionScope(base.MainManager))
			{
				ServiceName = serviceName;
				Login = login;
				// The password is assigned through DecryptPassword, so the clear text given here
				// is stored encoded.
				DecryptPassword = pwd;
				KeepPassword = keep;
				scope.Commit();
			}
		}

		/// <summary>
		/// An EDI login is its customer code.
		/// </summary>
		public void ModifyEdiLogin(string customerCode)
		{
			// Only Login is changed here. The password, the service name and KeepPassword keep
			// their values.
			using (UbiTransactionScope scope = new UbiTransactionScope(base.MainManager))
			{
				Login = customerCode;
				scope.Commit();
			}
		}

		[Serializable]
		public sealed class Factory : BrataniaLoginModel
		{
			/// <summary>
			/// This factory is built by BrataniaWorld under the class name "BrataniaLogin".
			/// </summary>
			internal Factory(BrataniaWorld world)
				: base(world, typeof(BrataniaLoginObject), "BrataniaLogin")
			{
			}

			public override UbiBaseObject NewInstance(UbiMainManager mainManager)
			{
				return new BrataniaLoginObject(this, mainManager);
			}
		}
	}
}
