/*
 * Defines document category codes, a document contract with file add and remove operations, and an
 * edit mode for documents.
 */
using System;
using RenviTro.Models;

namespace RenviTro.Document
{
	/// <summary>
	/// Values are explicit and not contiguous, so any code that stores or compares these numbers
	/// depends on them staying fixed.
	/// </summary>
	public enum DocumentCatogery
	{
		AgreementsAndAcknowledgements = 1,
		BackgroundChecksAndDrugTests = 3,
		ContinuingEducation = 20,
		EmployeRelations = 4,
		ExamsandChecklists = 6,
		FacilityDocument = 21,
		HealthandImmunizations = 11,
		I9 = 13,
		License = 14,
		Payroll = 15,
		ReferencesAndEvaluations = 16,
		SpecialClients = 18,
		SpecialtyCertifications = 19
	}


	public interface IDocumnet
	{
		int Id { get; set; }
		string Name { get; set; }
		string Code { get; set; }
		int CategoryTypeId { get; set; }
		string Heading { get; }
		string SubHeading { get; }
		string SubHeading1 { get; }
		string State { get; set; }
		string ExpirationDate { get; set; }
		string CompletionDate { get; set; }
		/// <summary>
		/// ExpireDate is a DateTime, while ExpirationDate and CompletionDate are strings;
		/// IsExpiring is nullable.
		/// </summary>
		DateTime ExpireDate { get; }
		bool IsExpired { get; }
		bool? IsExpiring { get; set; }
		bool CanViewDetail { get; set; }
		bool CanDelete { get; set; }
		void RemoveFile(ProfileDocumentDOM file);

		void AddFile(ProfileDocumentDOM newFile);
	}

	public enum ModeType
	{
		None,
		New,
		Edit,
		Remove
	}
}
