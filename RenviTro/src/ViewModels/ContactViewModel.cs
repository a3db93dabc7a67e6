/*
 * Builds a display model of a contact from a ContactDetailsDto. It capitalizes the first letter of
 * each name, resolves the profile image URI from the contact id, and exposes combined strings and
 * Has* flags that a view can bind to.
 */
using System;

using RenviTro.Extensions;
using RenviTro.Services;

using StaffingDTO.Common;

namespace RenviTro.ViewModels {
	public class ContactViewModel {
		public int Id {
			get;
			set;
		}

		public bool IsEnabled {
			get;
			set;
		}

		public Uri ImageUri {
			get;
			set;
		}

		public string FirstName {
			get;
			set;
		}

		public string LastName {
			get;
			set;
		}

		public string FullName {
			get {
				return FirstName + " " + LastName;
			}
		}

		public string Title {
			get;
			set;
		}

		public string Client {
			get;
			set;
		}

		public string City {
			get;
			set;
		}

		public string State {
			get;
			set;
		}

		public string CityAndState {
			get {
				// State is appended after a comma only when it has non-whitespace text; e.g. City
				// "Austin" with State "TX" gives "Austin, TX", and an empty State gives just
				// "Austin".
				return City + (!string.IsNullOrWhiteSpace(State) ? ", " + State : "");
			}
		}

		public bool HasClient {
			get {
				return !string.IsNullOrWhiteSpace(Client);
			}
		}

		public bool HasTitle {
			get {
				return !string.IsNullOrWhiteSpace(Title);
			}
		}

		/// <summary>
		/// True when either City or State has text, because a state alone still yields ", " plus
		/// the state.
		/// </summary>
		public bool HasCityAndState {
			get {
				return !string.IsNullOrWhiteSpace(CityAndState);
			}
		}

		public ContactViewModel(
			ContactDetailsDto contactDto
			) {

			if ( contactDto == null ) {
				throw new ArgumentNullException("ContactDto was null.");
			}

			Id = contactDto.Id;
			ImageUri = ApiEndpointInfo.GetProfileImageForUserUri(contactDto.Id);
			FirstName = contactDto.FirstName.FirstCharToUpper();
			LastName = contactDto.LastName.FirstCharToUpper();
			Title = contactDto.ContactTitle;
			City = contactDto.City;
			State = contactDto.State;
			Client = contactDto.Client;
			// A missing IsEnabled value in the DTO counts as enabled.
			IsEnabled = contactDto.IsEnabled ?? true;
		}
	}
}
