/*
 * Checks text typed on a keyboard before it is accepted. The text can be a user name, a password,
 * a protocol name, a port or an IP address. Each class implements IKeyboardValidator's Validate,
 * which returns true to accept the text, or false with a message in errorString; every validator
 * leaves warningString null. Each validator holds the AppContext it was built with and reads from
 * it: user and protocol lists, the minimum password length, and keyed entries such as "EditUser",
 * "LoginUser" and "EditField", which must be set before Validate runs. The two password validators
 * also write the trimmed text back into the context.
 */
using System;
using MobileUI;
using System.Net;
namespace GardeMex{
    public class NewUserNameValidator : IKeyboardValidator 
    {
        AppContext context;
        public NewUserNameValidator(AppContext context) {
            this.context = context;
        }
        public bool Validate(string text, out string errorString, out string warningString) {
            errorString = null;
            warningString = null;
            // Trimming first means leading or trailing spaces never make a name unique or invalid;
            // inner spaces and dots are still allowed by the loop below.
            text = text.Trim();
            if (string.IsNullOrEmpty(text)) {
                errorString = "User name is empty";
                return false;
            }

            for (int i = 0; i < text.Length; i++) { 
                char c = text[i];
                if (!char.IsLetterOrDigit(c) && c != '.' && !char.IsWhiteSpace(c)) {
                    errorString = "User name contains invalid characters";
                    return false;
                }
            }
            // The duplicate check ignores case, so "Ana" is rejected when "ana" exists. It
            // compares against each stored Name as it stands, without trimming it.
            foreach (User u in context.UserManager.Users) {
                if (string.Compare(u.Name, text, true) == 0) {
                    errorString = "User name already exists";
                    return false;
                }
            }
            return true;
        }
    }
    public class UserNameValidator : IKeyboardValidator{
        AppContext context;
        public UserNameValidator(AppContext context) {
            this.context = context;

        }
        public bool Validate(string text, out string errorString, out string warningString) {
            errorString = null;
            warningString = null;
            text = text.Trim();
            if (string.IsNullOrEmpty(text)) {
                errorString = "User name is empty";
                return false;
            }

            for (int i = 0; i < text.Length; i++) {
                char c = text[i];
                if (!char.IsLetterOrDigit(c) && c != '.' && !char.IsWhiteSpace(c)) {
                    errorString = "User name contains invalid characters";
                    return false;
                }
            }
            // The user being edited is excluded by reference. Saving a user under their own name,
            // or with only its case changed, still passes; matching any other user fails.
            User editUser = (User)context["EditUser"];
            foreach (User u in context.UserManager.Users) {

                if ((u != editUser) && string.Compare(u.Name, text, true) == 0)
                {
                    errorString = "User name already exists";
                    return false;
                }
            }
            return true;
        }
    }
    public class PasswordValidator : IKeyboardValidator 
    {
        AppContext context;
        public PasswordValidator(AppContext context) {
            this.context = context;
        }
        public bool Validate(string text, out string errorString, out string warningString) {
            errorString = null;
            warningString = null;
            // The trimmed text is stored before the length check, so "Password" holds the last
            // entry even when it is rejected.
            context["Password"] = text.Trim();
            // An empty entry is accepted and means no password. With a minimum of 4, "abc" fails,
            // while "abcd" and "" pass.
            if (text.Trim().Length >= context.UserManager.MinimumPasswordLength || text.Trim().Length == 0) 
                return true;
            errorString = string.Format("Password is too short.\n Minimum is {0} digits or leave password blank for no password",context.UserManager.MinimumPasswordLength);
            return false;
        
        }


    }

    public class LoginPasswordValidator : IKeyboardValidator 
    {
        AppContext context;
        public LoginPasswordValidator(AppContext context) {
            this.context = context;
        }
        public bool Validate(string text, out string errorString, out string warningString) {
            errorString = null;
            warningString = null;
            // The trimmed text is checked and kept for the login, as passwords are stored trimmed.
            context["LoginPassword"] = text.Trim();
            // "LoginUser" must already hold the User who is logging in, because the cast and the
            // authentication both depend on it. Any failure from Authenticate gives the same
            // generic message.
            if (context.UserManager.Authenticate((User)context["LoginUser"], (string)context["LoginPassword"]))
                 return true;
            errorString = "Password is invalid";
            return false;
        }


    }
    public class ProtocolNameValidator : IKeyboardValidator
    {
        AppContext context;
        public ProtocolNameValidator(AppContext context)
        {
            this.context = context;
        }
        public bool Validate(string text, out string errorString, out string warningString)
        {
            errorString = null;
            warningString = null;
            text = text.Trim();
            if (text.Length == 0)
            {
                errorString = "The protocol name cannot be empty";
                return false;
            }
            // Names are compared trimmed and ignoring case, and this runs before the character
            // check. A name that is both a duplicate and has bad characters reports the duplicate.
            foreach (Protocol p in context.ProtocolManager.Protocols)
            {
                if (string.Compare(p.Name.Trim(), text.Trim(),true) == 0)
                {
                    errorString = "Another protocol already have the name '"+text+"'";
                    return false;
                }
            }

 
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                // Only letters, digits, spaces, underscores and hyphens pass, which keeps the name
                // usable as a file name.
                if (!char.IsLetterOrDigit(c) && c != ' ' && c != '_' && c != '-')
                {
                    errorString = "The protocol name contains invalid characters";
                    return false;
                }
            }
            try
            {
                // The name is tried as a ".pcls" file under the protocol folder. Any exception
                // from building that path rejects the name with the same message as the character
                // check.
                System.IO.Path.Combine(PathManager.ProtocolPath, text + ".pcls");
            }
            catch 
            {
                errorString = "The protocol name contains invalid characters";
                return false;
            
            }
            return true;
        }
    }
    public class IPPortValidator : IKeyboardValidator {
        AppContext context;
        public IPPortValidator(AppContext context) {
            this.context = context;
        }
        public bool Validate(string text, out string errorString, out string warningString) {
            errorString = null;
            warningString = null;
            try
            {
                // int.Parse accepts surrounding whitespace. Text that is null, not numeric or too
                // large for an int throws, and the catch below reports all of these as "must be a
                // number".
                int port = int.Parse(text);
                if (port < 1 || port > 65535)
                {
                    errorString = "The port must be between 1 and 65535";
                    return false;
                }
                return true;
            }
            catch {

                errorString = "The port must be a number";
                return false;
            }
        }
    }

    public class IPAddressValidator : IKeyboardValidator
    {
        AppContext context;
        public IPAddressValidator(AppContext context) {
            this.context = context;
        }
        public bool Validate(string text, out string errorString, out string warningString) {
            errorString = null;
            warningString = null;
            // "EditField" chooses the mode. "MaskAddress" means a subnet mask, "TopazAddress" or
            // "MailServerAddress" means a host name, and "NetworkName" means a network name. Null
            // or any other value is treated as a plain IP address. The address label chosen here
            // only changes the wording of the messages.
            bool isMask = (context["EditField"] != null && ((string)context["EditField"]) == "MaskAddress");
            bool isAddressName = (context["EditField"] != null && (((string)context["EditField"]) == "TopazAddress" || ((string)context["EditField"]) == "MailServerAddress"));
            bool isNetworkName = (context["EditField"] != null && ((string)context["EditField"]) == "NetworkName");
            string address = "IP address";
            if (isMask)
                address = "subnet mask";
            if (isAddressName && (string)context["EditField"] == "TopazAddress") 
                address = "topaz database server";

            if (isAddressName && (string)context["EditField"] == "MailServerAddress")
                address = "mail server address";
            if (isNetworkName)
                address = "network name";
            text = text.Trim();
            // An empty mask or network name is rejected here. An empty host name passes every
            // later check. An empty IP address falls through and fails the four-field test,
            // because splitting "" yields a single field.
            if (text.Length == 0) {
                if (isMask || isNetworkName) {
                    errorString = string.Format("The {0} cannot be empty", address);
                    return false;
                }
            }
            if (isAddressName || isNetworkName) {
                // The limits are exclusive: a host name can be at most 254 characters and a
                // network name at most 9.
                if (text.Length >= (isAddressName? 255 : 10)) {
                    errorString = string.Format("The {0} is too long",address);
                    return false;

                }
                for (int i = 0; i < text.Length; i++) {
                    // Host and network names allow only letters, digits, hyphens and dots, so
                    // "mail.example-1" passes and "mail_1" does not.
                    if (!Char.IsLetterOrDigit(text, i) && text[i] != '-' && text[i] != '.') {
                        errorString =string.Format("The {0} contains invalid characters",address);
                        return false;
                    }
                }
            }
            else {
                string[] fields = text.Split('.');
                if (fields.Length != 4) {
                    errorString =string.Format("The {0} must have 4 fields seperated by dots",address);
                    return false;
                }
                int[] values = new int[4];
                for (int i = 0; i < 4; i++) {
                    try {
                        values[i] = int.Parse(fields[i]);
                        if (values[i] < 0 || values[i] > 255)
                            throw new ArgumentException();
                    }
                    catch {
                        errorString = string.Format("The {0} fields must be a number between 0 and 255",address);
                        return false;
                    }
                }
                if (isMask) {
                    // The mask's bits are ones followed by zeros, e.g. 255.255.240.0.
                    uint inverted = ~(uint)(values[0] << 24 | values[1] << 16 | values[2] << 8 | values[3]);
                    if ((inverted & (inverted + 1)) != 0) {
                        errorString ="The subnet mask must be ones followed by zeros";
                        return false;
                    }
                }
                try {
                    // IPAddress.Parse is a final format check, run after the field checks. Its
                    // result is not used; only an exception matters.
                    IPAddress.Parse(text);
                }
                catch {
                     errorString = string.Format("The {0} does not have the proper format",address);
                     return false;
                }
            }
            
            return true;
        }
    }
}
