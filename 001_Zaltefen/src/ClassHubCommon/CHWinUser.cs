/*
 * A mutable record of a user's name, email and avatar URL; the parameterless constructor leaves
 * all three fields null, and ToString yields only the name.
 */
namespace ClassHubCommon
{
	public class CHWinUser
	{
		private string m_Name;

		private string m_Email;

		private string m_AvatarUrl;

		public string AvatarUrl
		{
			get
			{
				return this.m_AvatarUrl;
			}
			set
			{
				this.m_AvatarUrl = value;
			}
		}

		public string Email
		{
			get
			{
				return this.m_Email;
			}
			set
			{
				this.m_Email = value;
			}
		}

		public string Name
		{
			get
			{
				return this.m_Name;
			}
			set
			{
				this.m_Name = value;
			}
		}

		public CHWinUser(string name, string email, string avatarUrl)
		{
			this.m_Name = name;
			this.m_Email = email;
			this.m_AvatarUrl = avatarUrl;
		}

		public CHWinUser()
		{
		}

		/// <summary>
		/// Returns null when Name was never set.
		/// </summary>
		public override string ToString()
		{
			return this.m_Name;
		}
	}
}
