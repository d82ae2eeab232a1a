using System;
using System.Collections;
using Com.Dallanix.ADSS.Client.API.GoSign.Protocol.Constants;

namespace Com.Dallanix.ADSS.Client.API.GoSign.Protocol
{
	/// <summary>
	/// The supplementary Contact object that goes with the user contact from a name selector.
	/// </summary>
	public class Contact : System.IComparable
	{
		/// <summary>
		/// These fields have no validation, so each may be null unless a setter has been called.
		/// </summary>
		private string m_strName;
		private string m_strEmailAddress;
		private bool   m_bCreated;
		/// <summary>
		/// This table is not created by the constructor, so GetBlankFields returns null until
		/// SetBlankFields is called.
		/// </summary>
		private Hashtable m_htBlankFields;

		/// <summary>
		/// Constructor.
		/// </summary>
		public Contact()
		{
			this.m_strName = null;
			this.m_strEmailAddress = null;
			this.m_bCreated = false;
		}

		/// <summary>
		/// Sets the users name.
		/// </summary>
		/// <param name="a_strName">Name</param>
		public void SetName( string a_strName)
		{
			this.m_strName = a_strName;
		}

		/// <summary>
		/// Sets the users email address.
		/// </summary>
		/// <param name="a_strEmailAddress">The Email address</param>
		public void SetEmailAddress(string a_strEmailAddress)
		{
			this.m_strEmailAddress = a_strEmailAddress;
		}

		/// <summary>
		/// Sets the list of blank fields this user has to sign.
		/// </summary>
		/// <param name="a_htBlankFields">The list or hashtable of blank fields needing to be signed</param>
		public void SetBlankFields(Hashtable a_htBlankFields)
		{
			// The table is stored by reference and is not copied.
			this.m_htBlankFields = a_htBlankFields;
		}

		/// <summary>
		/// Sets if this is a created contact.
		/// </summary>
		/// <param name="a_bCreated">Is it created</param>
		public void SetCreated(bool a_bCreated)
		{
			this.m_bCreated = a_bCreated;
		}

		/// <summary>
		/// Gets the name.
		/// </summary>
		/// <returns>Name</returns>
		public string GetName()
		{
			return this.m_strName;
		}

		/// <summary>
		/// Gets the email address.
		/// </summary>
		/// <returns>Email Address</returns>
		public string GetEmailAddress()
		{
			return this.m_strEmailAddress;
		}

		/// <summary>
		/// Gets the list or hashtable of blank fields the user needs to sign.
		/// </summary>
		/// <returns>The blank signature fields</returns>
		public Hashtable GetBlankFields()
		{
			return this.m_htBlankFields;
		}

		/// <summary>
		/// Gets whether or not this contact is a created contact.
		/// </summary>
		/// <returns>Is it a created contact</returns>
		public bool GetCreated()
		{
			return this.m_bCreated;
		}

		/// <summary>
		/// Compares this contact to one to check if they are the same.
		/// </summary>
		/// <param name="a_objUserContact">The user contact to check with</param>
		/// <returns>
		///  0 - They are the same name
		/// -1 - Our name doesn't match theirs
		/// </returns>
		/// <exception cref="Exception">If the object passed in is not a user contact</exception>
		public int CompareTo(object a_objUserContact)
		{
			// Contact and any subclass are accepted; a null argument is rejected too.
			if( !typeof(Contact).IsInstanceOfType(a_objUserContact) )
				throw new Exception( "Contact expected" );
			string strName = ( (Contact)a_objUserContact ).GetName();
			// Only names are compared, using String.CompareTo, which is culture-sensitive and can
			// return any sign; it throws if this contact's name is null, while a null name on the
			// other contact gives 1.
			return GetName().CompareTo(strName);
		}
	}
}
