using System;

namespace RenviTro.Dtos
{
    /// <summary>
    /// Token endpoint reply. Values are held privately and read only through the getter methods.
    /// </summary>
    public class AuthReturnData
    {
        /// <summary>
        /// Newtonsoft binds JSON keys to these parameter names, so the snake_case names must match
        /// the token reply fields.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public AuthReturnData(bool success, string access_token, string token_type, string expires_in, string error, string error_description)
        {
            _success = success;
            _access_token = access_token;
            _token_type = token_type;
            _expires_in = expires_in;
            _error = error;
            _error_description = error_description;
        }

        /// <summary>
        /// Success depends only on both error fields being empty. The success flag passed in is not
        /// consulted.
        /// </summary>
        public bool isSuccess() { return String.IsNullOrEmpty(_error) && String.IsNullOrEmpty(_error_description); }
        public string getErrorDescription() { return _error_description; }
        public string getAuthToken() { return _access_token; }
        /// <summary>
        /// Returned as text, so callers must parse it into seconds themselves.
        /// </summary>
        public string GetExpiresIn() { return _expires_in; }

        private bool _success { get; set; }
        private string _error { get; set; }
        private string _error_description { get; set; }
        /// <summary>
        /// JWT auth token, passed with every service request.
        /// </summary>
        private string _access_token { get; set; }
        /// <summary>
        /// The type of token we have.
        /// </summary>
        private string _token_type { get; set; }
        /// <summary>
        /// The seconds after login the authentication token will expire.
        /// </summary>
        private string _expires_in { get; set; }
    }
}
