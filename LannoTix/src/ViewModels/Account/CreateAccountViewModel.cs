/*
 * Holds the state of a multi-step sign-up form and posts it as a new account. Each setter stores a
 * value and raises a change notification only when the value really changes. Password copies
 * itself into ConfirmPassword, and Zipstr parses its text into Zipcode. The view calls IsStepValid
 * for each step: the per-field checks refresh the Is*Valid flags and the username message that the
 * view binds to. CreateAccount then sends the view model itself through WebApiHelper.PostAsync,
 * with the JsonProperty keys as field names, and turns any failure into CreationErrors and
 * HasInternet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Mobile.Core.Models.Api;
using Mobile.Core.Views;
using LannoTix.Helpers;
using LannoTix.Models.Db;
using LannoTix.Models.Enums;
using Newtonsoft.Json;
using DataAccessPoint = LannoTix.DataAccessLayer.ApiAccessPoint;

namespace LannoTix.ViewModels.Account
{
    public class CreateAccountViewModel : PropertyNotification
    {
        public CreateAccountViewModel()
        {
            // Every flag starts true so that no field shows as invalid until its step is first
            // checked through IsStepValid.
            IsEmailValid = true;
            IsPasswordValid = true;
            IsUserNameValid = true;
            IsFirstNameValid = true;
            IsLastNameValid = true;
            IsCityValid = true;
            IsZipcodeValid = true;
        }

        /// <summary>
        /// Accepts letters, digits, underscore, dot and hyphen before the @. The domain must be one
        /// or more labels that each end in a dot, then a final part of 2 to 6 letters. A plus sign
        /// anywhere in the address fails the match.
        /// </summary>
        public const string MailRegex = @"^[a-zA-Z0-9_\.-]+@([a-zA-Z0-9-]+\.)+[a-zA-Z]{2,6}$";

        //Properties bound to the model

        private string _userName;

        /// <summary>
        /// These short keys are the names in the posted payload. Renaming the C# property leaves
        /// the payload unchanged, but editing a key changes it.
        /// </summary>
        [JsonProperty("u")]
        public string UserName
        {
            get { return _userName; }
            set
            {
                // Ordinal comparison makes a change in case alone count as a change, so it raises
                // the notification.
                if (string.Equals(_userName, value, StringComparison.Ordinal))
                {
                    return;
                }

                _userName = value;
                RaisePropertyChanged(nameof(UserName));
            }
        }

        private string _email;

        [JsonProperty("m")]
        public string Email
        {
            get { return _email; }
            set
            {
                if (string.Equals(_email, value, StringComparison.Ordinal))
                {
                    return;
                }

                _email = value;
                RaisePropertyChanged(nameof(Email));
            }
        }

        private string _password;

        [JsonProperty("p")]
        public string Password
        {
            get { return _password; }
            set
            {
                if (string.Equals(_password, value, StringComparison.Ordinal))
                {
                    return;
                }

                _password = value;
                RaisePropertyChanged(nameof(Password));
                // ConfirmPassword has a private setter and is only written here, so it always
                // equals Password. It is still serialized under its own key, which puts the same
                // text in the payload twice.
                ConfirmPassword = value;
            }
        }

        //Bound with Password
        private string _confirmPassword;

        [JsonProperty("cp")]
        public string ConfirmPassword
        {
            get { return _confirmPassword; }
            private set
            {
                if (string.Equals(_confirmPassword, value, StringComparison.Ordinal))
                {
                    return;
                }

                _confirmPassword = value;
                RaisePropertyChanged(nameof(ConfirmPassword));
            }
        }

        private string _firstName;

        [JsonProperty("f")]
        public string FirstName
        {
            get { return _firstName; }
            set
            {
                if (string.Equals(_firstName, value, StringComparison.Ordinal))
                {
                    return;
                }

                _firstName = value;
                RaisePropertyChanged(nameof(FirstName));
            }
        }

        private string _lastName;

        [JsonProperty("n")]
        public string LastName
        {
            get { return _lastName; }
            set
            {
                if (string.Equals(_lastName, value, StringComparison.Ordinal))
                {
                    return;
                }

                _lastName = value;
                RaisePropertyChanged(nameof(LastName));
            }
        }

        private string _phoneNumber;

        /// <summary>
        /// This single text field is not sent as it is. CreateAccount wraps it into PhoneNumbers
        /// just before posting.
        /// </summary>
        [JsonIgnore]
        public string PhoneNumber
        {
            get { return _phoneNumber; }
            set
            {
                if (string.Equals(_phoneNumber, value, StringComparison.Ordinal))
                {
                    return;
                }

                _phoneNumber = value;
                RaisePropertyChanged(nameof(PhoneNumber));
            }
        }

        private IEnumerable<PhoneNumber> _phoneNumbers;

        [JsonProperty("pn")]
        public IEnumerable<PhoneNumber> PhoneNumbers
        {
            get { return _phoneNumbers; }
            set
            {
                // The static Equals calls the new value's own Equals. For arrays that is reference
                // equality, so a new array with the same items still counts as a change.
                if (Equals(PhoneNumbers, value))
                {
                    return;
                }

                _phoneNumbers = value;
                RaisePropertyChanged(nameof(PhoneNumbers));
            }
        }

        private string _address;

        [JsonProperty("ad")]
        public string Address
        {
            get { return _address; }
            set
            {
                if (string.Equals(_address, value, StringComparison.Ordinal))
                {
                    return;
                }

                _address = value;
                RaisePropertyChanged(nameof(Address));
            }
        }

        private string _city;

        [JsonProperty("c")]
        public string City
        {
            get { return _city; }
            set
            {
                if (string.Equals(_city, value, StringComparison.Ordinal))
                {
                    return;
                }

                _city = value;
                RaisePropertyChanged(nameof(City));
            }
        }

        private int? _zipcode;

        [JsonProperty("z")]
        public int? Zipcode
        {
            get { return _zipcode; }
            set
            {
                // The lifted comparison treats null == null as equal, and null against any number
                // as different.
                if (Zipcode == value)
                {
                    return;
                }

                _zipcode = value;
                RaisePropertyChanged(nameof(Zipcode));
            }
        }

        private CountryEnum _countryEnum;

        [JsonProperty("cn")]
        public CountryEnum CountryEnum
        {
            get { return _countryEnum; }
            set
            {
                if (_countryEnum == value)
                {
                    return;
                }

                _countryEnum = value;
                // Country is computed from CountryEnum and has no setter, so its notification has
                // to be raised here for bindings to refresh.
                RaisePropertyChanged(nameof(Country));
                RaisePropertyChanged(nameof(CountryEnum));
            }
        }

        //True if the user accept the terms of sues
        private bool _accept;

        [JsonProperty("ac")]
        public bool Accept
        {
            get { return _accept; }
            set
            {
                if (_accept == value)
                {
                    return;
                }

                _accept = value;
                RaisePropertyChanged(nameof(Accept));
            }
        }

        [JsonIgnore]
        public string Country
        {
            // If CountryEnum has no entry in the dictionary, the indexer throws
            // KeyNotFoundException. The field starts at the enum's default value, so that value is
            // read whenever the country is never set.
            get { return Dictionaries.CountryToString[CountryEnum]; }
        }

        private string _zipstr;

        [JsonIgnore]
        public string Zipstr
        {
            get { return _zipstr; }
            set
            {
                if (string.Equals(_zipstr, value, StringComparison.Ordinal))
                {
                    return;
                }

                _zipstr = value;
                RaisePropertyChanged(nameof(Zipstr));
                // Null, and also "" (which makes int.Parse throw FormatException), keep the
                // previous Zipcode. Clearing the text field therefore does not clear the number.
                if (value == null)
                {
                    return;
                }

                // Non-numeric text leaves Zipcode unchanged: "75001" sets 75001, and "75A" keeps
                // the previous value. Numeric text beyond int range also keeps the previous
                // value.
                try
                {
                    // int.Parse accepts a sign and surrounding whitespace. " -5" sets Zipcode to
                    // -5, which ZipcodeValidation later rejects.
                    Zipcode = int.Parse(Zipstr);
                }
                catch (FormatException)
                {
                }
                catch (OverflowException)
                {
                }
            }
        }

        private bool _hasInternet;

        /// <summary>
        /// Only CreateAccount writes this, and only when a post fails: false for 503 or 404, true
        /// for any other failure. A successful post leaves it as it was.
        /// </summary>
        public bool HasInternet
        {
            get { return _hasInternet; }
            set
            {
                if (_hasInternet == value)
                {
                    return;
                }

                _hasInternet = value;
                RaisePropertyChanged(nameof(HasInternet));
            }
        }

        //CreateAccount errors
        private IEnumerable<string> _creationErrors;

        public IEnumerable<string> CreationErrors
        {
            get { return _creationErrors; }
            set
            {
                if (Equals(CreationErrors, value))
                {
                    return;
                }

                _creationErrors = value;
                RaisePropertyChanged(nameof(CreationErrors));
            }
        }

        /// <summary>
        /// Returns true on any 2xx response and leaves CreationErrors untouched. Every other status
        /// returns false after CreationErrors has been filled.
        /// </summary>
        public async Task<bool> CreateAccount()
        {
            // Rebuilt on every call from the single PhoneNumber field, so the list always has
            // exactly one entry, even when PhoneNumber is null or empty.
            PhoneNumbers = new[]
            {
                new PhoneNumber
                {
                    Phone = PhoneNumber
                }
            };
            var response = await WebApiHelper.PostAsync(this, DataAccessPoint.Account);
            if (response.IsSuccessStatusCode)
            {
                return true;
            }

            // Reset before the status is classified, so an earlier offline failure does not stay
            // in place when the server now answers with some other error.
            HasInternet = true;

            if (response.StatusCode == System.Net.HttpStatusCode.ServiceUnavailable
                || response.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
                CreationErrors = new[] { "Pas de connexion internet" };
                HasInternet = false;
            }
            else if (response.StatusCode == System.Net.HttpStatusCode.PreconditionFailed)
            {
                // A 412 body is read as a JSON array of ErrorModel, and one message is shown per
                // entry.
                var errors = JsonConvert.DeserializeObject<IEnumerable<ErrorModel>>(
                    await response.Content.ReadAsStringAsync());
                // Select is lazy, so the projection runs again each time the view enumerates
                // CreationErrors.
                CreationErrors = errors.Select(x => x.Message);
            }
            else
            {
                // For any other status, the raw response body, whatever its format, becomes the
                // single error line.
                var stringExc = await response.Content.ReadAsStringAsync();
                CreationErrors = new[] { stringExc };
            }

            return false;
        }

        ///Check if the view has error with the step pass in parameter.
        ///True if all fields requirement for the step are valid.
        public bool IsStepValid(int step)
        {
            // The single & does not short-circuit, so every check for the step runs and every flag
            // refreshes. For step 2 with UserName "abc", UserNameValidation fails, yet the
            // password and email flags still update. With && they would keep stale values. Any
            // step other than 1 to 3 passes without checks.
            switch (step)
            {
                case 1:
                    return FirstNameValidation() &
                           LastNameValidation();
                case 2:
                    return UserNameValidation() &
                           PasswordValidation() &
                           EmailValidation();
                case 3:
                    return CityValidation() &
                           ZipcodeValidation();
                default:
                    return true;
            }
        }

        /// <summary>
        /// Counts UTF-16 characters: "abcdef" passes and "abcde" fails. The message is only set on
        /// failure, and a later success leaves it in place with the flag true.
        /// </summary>
        private bool UserNameValidation()
        {
            if (!string.IsNullOrEmpty(UserName) && UserName.Length >= 6)
            {
                IsUserNameValid = true;
                return true;
            }

            UserNameErrorMessage = "L'identifiant doit faire au moins 6 caractères.";
            IsUserNameValid = false;
            return false;
        }

        private bool PasswordValidation()
        {
            // Same six-character minimum as the username, but no message property is set.
            IsPasswordValid = !string.IsNullOrEmpty(Password) && Password.Length >= 6;
            return IsPasswordValid;
        }

        private bool EmailValidation()
        {
            // The empty check runs first because Regex.IsMatch throws ArgumentNullException when
            // given a null input.
            IsEmailValid = !string.IsNullOrEmpty(Email) && Regex.IsMatch(Email, MailRegex);
            return IsEmailValid;
        }

        private bool FirstNameValidation()
        {
            // IsNullOrEmpty lets a name made only of spaces pass. The same holds for LastName and
            // City.
            IsFirstNameValid = !string.IsNullOrEmpty(FirstName);
            return IsFirstNameValid;
        }

        private bool LastNameValidation()
        {
            IsLastNameValid = !string.IsNullOrEmpty(LastName);
            return IsLastNameValid;
        }

        private bool CityValidation()
        {
            IsCityValid = !string.IsNullOrEmpty(City);
            return IsCityValid;
        }

        private bool ZipcodeValidation()
        {
            // Lifted comparisons make null fail, since null > 0 is false. The accepted range is 1
            // to 100000 inclusive: 0 fails, 100000 passes and 100001 fails.
            IsZipcodeValid = Zipcode > 0 && Zipcode <= 100000;
            return IsZipcodeValid;
        }


        /// <summary>
        /// This flag and the ones below are written by the validation methods and read by the view.
        /// They begin true from the constructor.
        /// </summary>
        private bool _isFirstNameValid;

        public bool IsFirstNameValid
        {
            get { return _isFirstNameValid; }
            set
            {
                if (_isFirstNameValid == value)
                {
                    return;
                }

                _isFirstNameValid = value;
                RaisePropertyChanged(nameof(IsFirstNameValid));
            }
        }

        private bool _isLastNameValid;

        public bool IsLastNameValid
        {
            get { return _isLastNameValid; }
            set
            {
                if (_isLastNameValid == value)
                {
                    return;
                }

                _isLastNameValid = value;
                RaisePropertyChanged(nameof(IsLastNameValid));
            }
        }

        private string _usernameErrorMessage;

        public string UserNameErrorMessage
        {
            get { return _usernameErrorMessage; }
            set
            {
                if (string.Equals(_usernameErrorMessage, value, StringComparison.Ordinal))
                {
                    return;
                }

                _usernameErrorMessage = value;
                RaisePropertyChanged(nameof(UserNameErrorMessage));
            }
        }

        private bool _isUserNameValid;

        public bool IsUserNameValid
        {
            get { return _isUserNameValid; }
            set
            {
                if (_isUserNameValid == value)
                {
                    return;
                }

                _isUserNameValid = value;
                RaisePropertyChanged(nameof(IsUserNameValid));
            }
        }

        private bool _isEmailValid;

        public bool IsEmailValid
        {
            get { return _isEmailValid; }
            set
            {
                if (_isEmailValid == value)
                {
                    return;
                }

                _isEmailValid = value;
                RaisePropertyChanged(nameof(IsEmailValid));
            }
        }

        private bool _isPasswordValid;

        public bool IsPasswordValid
        {
            get { return _isPasswordValid; }
            set
            {
                if (_isPasswordValid == value)
                {
                    return;
                }

                _isPasswordValid = value;
                RaisePropertyChanged(nameof(IsPasswordValid));
            }
        }

        private bool _isCityValid;

        public bool IsCityValid
        {
            get { return _isCityValid; }
            set
            {
                if (_isCityValid == value)
                {
                    return;
                }

                _isCityValid = value;
                RaisePropertyChanged(nameof(IsCityValid));
            }
        }

        private bool _isZipcodeValid;

        public bool IsZipcodeValid
        {
            get { return _isZipcodeValid; }
            set
            {
                if (_isZipcodeValid == value)
                {
                    return;
                }

                _isZipcodeValid = value;
                RaisePropertyChanged(nameof(IsZipcodeValid));
            }
        }
    }
}
