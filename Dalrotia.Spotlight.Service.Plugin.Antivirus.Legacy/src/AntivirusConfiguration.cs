/*
 * Reads and writes antivirus configuration over ACP by sending a single JSON:API resource with id
 * "1" to the antivirus service's /configuration path. Each read builds a typed resource and
 * dispatches it synchronously. Its response handler overwrites a local default, which is returned
 * once the blocking dispatch ends; the one write is dispatched asynchronously instead. Response
 * bodies are never deserialized: ExtractValue pulls string values from the raw payload text by
 * substring search, and boolean flags come from checking for an exact literal.
 */
using System;
using System.Net;
using Dalrotia.Acp;
using Dalrotia.Acp.Messages;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.AcpResources;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.Common;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Legacy
{
  public class AntivirusConfiguration : AntivirusAcpClientBase, Common.IAntivirusConfiguration
  {
    private readonly ILogger _logger = LoggerFactory.GetLogger<AntivirusConfiguration>();

    public AntivirusConfiguration(IAcpMessageBroker acpMessageBroker) : base(acpMessageBroker)
    {
    }

    /// <summary>
    /// Returns defaultValue unless the service answers OK. Then the result is whatever ExtractValue
    /// finds for "value", which is null when the key is absent or its text is malformed.
    /// </summary>
    public string GetConfigurationFileEntry(string section, string key, string defaultValue)
    {
      var value = defaultValue;

      var resource = new Resource<ConfigurationFileEntry>
      {
        Id = "1",
        Type = "configuration-file-entry",
        Attributes = new ConfigurationFileEntry
        {
          Section = section,
          Key = key
        }
      };
      _logger.Verbose("antivirus:/configuration payload: {Payload}", resource);

      var request = Request.Create("GET", "antivirus", "/configuration", resource);
      DispatchRequestSync(request, response =>
      {
        if (response.StatusCode == HttpStatusCode.OK)
        {
          var raw = response.GetRawPayload();
          value = ExtractValue("value", raw);
        }
      });

      return value;
    }

    /// <summary>
    /// Starts from not protected with an empty public key. An unsupported enum value returns this
    /// default without sending any request.
    /// </summary>
    public AntivirusPasswordProtection GetPasswordProtection(AntivirusPwdProtected pwdProtected)
    {
      var passwordProtection = new AntivirusPasswordProtection { IsPwdProtected = false, PublicKey = new AntivirusPublicKey() };

      var antivirusPwdProtected = PwdProtectedToValue(pwdProtected);
      if (string.IsNullOrEmpty(antivirusPwdProtected))
      {
        _logger.Warning("Unsupported pwd protection parameter: {PwdProtected}", pwdProtected);
        return passwordProtection;
      }

      var resource = new Resource<PasswordProtection>
      {
        Id = "1",
        Type = "passwordprotection",
        Attributes = new PasswordProtection
        {
          PwdProtected = antivirusPwdProtected
        }
      };
      _logger.Verbose("antivirus:/configuration payload: {Payload}", resource);

      var request = Request.Create("GET", "antivirus", "/configuration", resource);
      DispatchRequestSync(request, response =>
      {
        if (response.StatusCode == HttpStatusCode.OK)
        {
          var raw = response.GetRawPayload();
          if (raw != null)
          {
            // Matches only the compact text with no whitespace around the colon; any other
            // spelling reads as false.
            passwordProtection.IsPwdProtected = raw.Contains("\"is_pwd_protected\":true");
            passwordProtection.PublicKey.Exponent = ExtractValue("exponent", raw);
            passwordProtection.PublicKey.Module = ExtractValue("module", raw);

            _logger.Verbose("GetPasswordProtection: {IsPwdProtected}, {Exponent}, {Module}",
              passwordProtection.IsPwdProtected, passwordProtection.PublicKey.Exponent, passwordProtection.PublicKey.Module);
            return;
          }
        }

        // Reached for a non-OK status as well as for a null payload; in both cases the defaults
        // built above are returned.
        _logger.Warning("Payload is null");
      });

      return passwordProtection;
    }

    /// <summary>
    /// Returns true only when the service answers OK with a payload containing the exact compact
    /// literal; a null payload or any other status yields false.
    /// </summary>
    public bool GetPasswordVerification(string encryptedPwd)
    {
      var isPwdCorrect = false;

      var resource = new Resource<PasswordVerification>
      {
        Id = "1",
        Type = "passwordverification",
        Attributes = new PasswordVerification
        {
          EncryptedPwd = encryptedPwd
        }
      };
      _logger.Verbose("antivirus:/configuration payload: {Payload}", resource);

      var request = Request.Create("GET", "antivirus", "/configuration", resource);
      DispatchRequestSync(request, response =>
      {
        if (response.StatusCode == HttpStatusCode.OK)
        {
          isPwdCorrect = response.GetRawPayload()?.Contains("\"is_pwd_correct\":true") ?? false;
        }
      });

      return isPwdCorrect;
    }

    /// <summary>
    /// Returns as soon as the PUT is dispatched; the optional callback later receives only the
    /// status code.
    /// </summary>
    public void SetConfigurationFileEntry(string section, string key, string value, Action<HttpStatusCode> responseHandler = null)
    {
      var resource = new Resource<ConfigurationFileEntry>
      {
        Id = "1",
        Type = "configuration-file-entry",
        Attributes = new ConfigurationFileEntry
        {
          Section = section,
          Key = key,
          Value = value
        }
      };
      _logger.Verbose("antivirus:/configuration payload: {Payload}", resource);

      var request = Request.Create("PUT", "antivirus", "/configuration", resource);
      DispatchRequestAsync(request, response =>
      {
        responseHandler?.Invoke(response.StatusCode);
      });
    }

    /// <summary>
    /// The resource asks for the key named "public_key"; the fields stay at their defaults unless
    /// the reply is OK.
    /// </summary>
    public AntivirusPublicKey GetPublicKey()
    {
      var publicKey = new AntivirusPublicKey();

      var resource = new Resource<PublicKey>
      {
        Id = "1",
        Type = "publickey",
        Attributes = new PublicKey()
        {
          Key = "public_key"
        }
      };
      _logger.Verbose("antivirus:/configuration payload: {Payload}", resource);

      var request = Request.Create("GET", "antivirus", "/configuration", resource);
      DispatchRequestSync(request, response =>
      {
        if (response.StatusCode == HttpStatusCode.OK)
        {
          var raw = response.GetRawPayload();

          // A null payload, or one without these keys, leaves Exponent and Module null through
          // ExtractValue.
          publicKey.Exponent = ExtractValue("exponent", raw);
          publicKey.Module = ExtractValue("module", raw);

          _logger.Verbose("GetPublicKey: {Exponent}, {Module}", publicKey.Exponent, publicKey.Module);
        }
      });

      return publicKey;
    }

    /// <summary>
    /// Maps each supported enum value to the name the service expects. Any other value falls
    /// through to the empty string, which GetPasswordProtection treats as unsupported.
    /// </summary>
    private string PwdProtectedToValue(AntivirusPwdProtected module)
    {
      switch (module)
      {
        case AntivirusPwdProtected.SnoozeGuard:
          return "snooze_guard";
        case AntivirusPwdProtected.SnoozeMailguard:
          return "snooze_mailguard";
        case AntivirusPwdProtected.SnoozeWebguard:
          return "snooze_webguard";
        case AntivirusPwdProtected.OpenConfiguration:
          return "open_config";
        case AntivirusPwdProtected.CreateScheduledJob:
          return "create_job";
        case AntivirusPwdProtected.QuarantineManager:
          return "qua_restore";
        case AntivirusPwdProtected.QuarantineManagerDelete:
          return "qua_delete";
        case AntivirusPwdProtected.QuarantineManagerRescan:
          return "qua_rescan";
      }
      return string.Empty;
    }

    /// <summary>
    /// Finds the first occurrence of "key": and returns the text between the next pair of quotes,
    /// so it expects a string value placed directly after the colon. Example: key value in
    /// {"value":"abc"} finds the token at index 1, skips 1+5+4 = 10 characters to reach a, and cuts
    /// at the following quote to give abc. A null or empty key or input returns null.
    /// </summary>
    private static string ExtractValue(string key, string input)
    {
      try
      {
        if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(input))
        {
          return null;
        }

        var tokenPos = input.IndexOf($"\"{key}\":", StringComparison.Ordinal);
        if (tokenPos < 0)
        {
          return null;
        }

        // The offset of key.Length + 4 skips the two quotes around the key, the colon and the
        // value's opening quote.
        var newString = input.Substring(tokenPos + key.Length + 4);
        // With no closing quote, IndexOf gives -1 and Substring throws, which the catch turns into
        // null.
        return newString.Substring(0, newString.IndexOf("\"", StringComparison.Ordinal));
      }
      catch
      {
        return null;
      }
    }
  }
}
