using System;
using System.Collections;
using Com.Dallanix.ADSS.Client.API.Signing.PDF.VO;
using Com.Dallanix.ADSS.Client.API.GoSign.Protocol.Constants;

namespace Com.Dallanix.ADSS.Client.API.GoSign.Protocol
{
	/// <summary>
	/// Expansion on the signature filed object to hold GoSign protocol needed members and methods.
	/// </summary>
	public class BlankField : EmptySignatureFieldVO, System.IComparable
	{
		// Whether or not this blank field has been created (i.e. is a real field in the PDF)
		private bool		m_bCreated;
		// Whom is this blank field for for signing
		private ArrayList	m_vtToBeSignedBy;
		// The order this requires signing at
		private int			m_iOrder;

		/// <summary>
		/// Default Constructor
		/// </summary>
		public BlankField()
		{
		}

		/// <summary>
		/// Sets who the field needs to be signed by
		/// </summary>
		/// <param name="a_vtToBeSignedBy">List of contact names</param>
		public void SetSignedBy(ArrayList a_vtToBeSignedBy)
		{
			// The list is stored by reference, so later changes by the caller show up here.
			m_vtToBeSignedBy = a_vtToBeSignedBy;
		}
		
		/// <summary>
		/// Returns who needs to sign the field
		/// </summary>
		/// <returns>List of contact names</returns>
		public ArrayList GetSignedBy()
		{
			return m_vtToBeSignedBy;
		}

		/// <summary>
		/// Sets the order this signature must be created in relation to the other fields
		/// </summary>
		/// <param name="a_iOrder">The new order</param>
		public void SetOrder(int a_iOrder)
		{
			m_iOrder = a_iOrder;
		}
		
		/// <summary>
		/// Gets the order this signature must be created in relation to the other fields
		/// </summary>
		/// <returns>The order</returns>
		public int GetOrder()
		{
			return m_iOrder;
		}

		/// <summary>
		/// Sets whether or not this blank field has been created (i.e. is a real field in the PDF)
		/// </summary>
		/// <param name="a_bCreated">Whether or not it is created</param>
		public void SetCreated(bool a_bCreated)
		{
			m_bCreated = a_bCreated;
		}

		/// <summary>
		/// Checks if this blank field has been created (i.e. is a real field in PDF)
		/// </summary>
		/// <returns>Whether or not the field is created</returns>
		public bool IsCreated()
		{
			return m_bCreated;
		}

		/// <summary>
		/// Compares this BlankField to another to work on fields that need to be signed first.
		/// </summary>
		/// <param name="a_objEmptyField">Blank Field to compare</param>
		/// <returns>
		///  1 - Bigger
		///  0 - Same
		/// -1 - Smaller
		/// </returns>
		/// <exception cref="Exception">If the object passed in is not a BlankField</exception>
		public int CompareTo(object a_objEmptyField)
		{
			// The check accepts BlankField and any subclass; a null argument is rejected too.
			if( !typeof(BlankField).IsInstanceOfType(a_objEmptyField) )
				throw new Exception( "Empty Signature Field object expected" );

			// Only the order is compared, so two different fields with the same order count as
			// equal.
			int emptyFieldId = this.GetOrder();
			int temp = ((BlankField)a_objEmptyField).GetOrder();

			if( emptyFieldId == temp )
				return 0;

			// A lower order sorts first, e.g. order 1 gives -1 against order 3, so sorting puts
			// fields that must be signed first at the front.
			if( temp > emptyFieldId )
				return -1;

			return 1;
		}
	}
}
