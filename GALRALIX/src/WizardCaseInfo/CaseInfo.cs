/*
 * Editable record of fourteen case and examiner strings, each exposed through a plain get/set
 * property with no validation. The fields are null until something assigns them, and Clear sets
 * every one to an empty string. CaseInfoForm reads and writes the properties in the order they are
 * declared, which matches grid rows 0 to 13.
 */
namespace GALRALIX.WizardCaseInfo
{
	public class CaseInfo
	{
		/// <summary>
		/// Every field defaults to null, so a property read before it is set or cleared returns
		/// null.
		/// </summary>
		private string caseNumber;
		private string propertyEvidenceNumber;
		private string deviceInfo;
		private string companyAgency;
		private string examiner;
		private string address1;
		private string address2;
		private string city;
		private string state;
		private string zip;
		private string country;
		private string phone;
		private string fax;
		private string email;
		
		/// <summary>
		/// CaseNumber is row 0 of the grid that CaseInfoForm loads and saves, and each later
		/// property takes the next row.
		/// </summary>
		public string CaseNumber
		{
			get
			{
				return caseNumber;
			}

			set
			{
				caseNumber = value;
			}
		}
		public string PropertyEvidenceNumber
		{
			get
			{
				return propertyEvidenceNumber;
			}

			set
			{
				propertyEvidenceNumber = value;
			}
		}
		public string DeviceInfo
		{
			get
			{
				return deviceInfo;
			}

			set
			{
				deviceInfo = value;
			}
		}
		public string CompanyAgency
		{
			get
			{
				return companyAgency;
			}

			set
			{
				companyAgency = value;
			}
		}
		public string Examiner
		{
			get
			{
				return examiner;
			}

			set
			{
				examiner = value;
			}
		}
		public string Address1
		{
			get
			{
				return address1;;
			}

			set
			{
				address1 = value;
			}
		}
		public string Address2
		{
			get
			{
				return address2;;
			}

			set
			{
				address2 = value;
			}
		}
		public string City
		{
			get
			{
				return city;
			}

			set
			{
				city = value;
			}
		}
		public string State
		{
			get
			{
				return state;
			}

			set
			{
				state = value;
			}
		}
		public string Zip
		{
			get
			{
				return zip;
			}

			set
			{
				zip = value;
			}
		}
		public string Country
		{
			get
			{
				return country;
			}

			set
			{
				country = value;
			}
		}
		public string Phone
		{
			get
			{
				return phone;
			}

			set
			{
				phone = value;
			}
		}
		public string Fax
		{
			get
			{
				return fax;
			}

			set
			{
				fax = value;
			}
		}
		public string Email
		{
			get
			{
				return email;
			}

			set
			{
				email = value;
			}
		}


		
		#region Methods 


		/// <summary>
		/// Sets all fourteen fields to string.Empty, so afterwards no property returns null.
		/// </summary>
		public void Clear()
		{
			caseNumber = string.Empty;
			propertyEvidenceNumber = string.Empty;
			deviceInfo = string.Empty;
			companyAgency = string.Empty;
			examiner = string.Empty;
			address1 = string.Empty;
			address2 = string.Empty;
			city = string.Empty;
			state = string.Empty;
			zip = string.Empty;
			country = string.Empty;
			phone = string.Empty;
			fax = string.Empty;
			email = string.Empty;
		}
		#endregion
	}

}
