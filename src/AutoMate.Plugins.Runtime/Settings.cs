/*
 * Read-only view of the host's default mail and proxy configuration. Each property asks the
 * callback again on every access, so nothing is cached and values follow the host. The integer
 * values for protocol, security, HTTP scheme, Exchange version and proxy type are cast directly to
 * the local enums. Instances can be created only inside this assembly, from an
 * IAM10ActionPluginCallback that both nested groups share.
 */
using System;

using Proto = AutoMate.Plugins.Runtime.MailProtocol;
using Security = AutoMate.Plugins.Runtime.MailSecurity;
using HttpProto = AutoMate.Plugins.Runtime.MailHttpProtocol;
using ExVersion = AutoMate.Plugins.Runtime.MailExchangeVersion;
using Interop.AM10ActionPluginTemplate;

namespace AutoMate.Plugins.Runtime
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public class Settings
  {
    #region Constructor/Destructor

    /// <summary>
    /// Both groups receive the same callback; a null callback is accepted here and fails only on
    /// the first property read, with a NullReferenceException.
    /// </summary>
    internal Settings(IAM10ActionPluginCallback callback)
    {
      Mail = new MailSettings(callback);
      Proxy = new ProxySettings(callback);
    }

    #endregion

    #region Properties

    public MailSettings Mail { get; private set; }

    public ProxySettings Proxy { get; private set; }

    #endregion

    #region Mail Settings

    [System.Runtime.InteropServices.ComVisible(false)]
    public class MailSettings
    {
      /// <summary>
      /// The host callback that every property delegates to; set once by the constructor.
      /// </summary>
      IAM10ActionPluginCallback mCallback;

      #region Constructor/Destructor

      internal MailSettings(IAM10ActionPluginCallback callback)
      {
        mCallback = callback;
      }

      #endregion

      #region Properties

      /// <summary>
      /// C# casts without checking, so a host value outside MailProtocol becomes an unnamed enum
      /// value instead of failing.
      /// </summary>
      public Proto Protocol
      {
        get
        {
          // 0 maps to Smtp, 1 to Webdav and 2 to EWS.
          return (Proto)mCallback.DefaultMailProtocolType;
        }
      }

      public string Hostname
      {
        get
        {
          return mCallback.DefaultMailServer;
        }
      }

      public int Port
      {
        get
        {
          return mCallback.DefaultMailPort;
        }
      }

      public string Username
      {
        get
        {
          return mCallback.DefaultMailUsername;
        }
      }

      public string Password
      {
        get
        {
          return mCallback.DefaultMailPassword;
        }
      }

      public string Domain
      {
        get
        {
          return mCallback.DefaultMailServerDomainName;
        }
      }

      public string AuthenticationType
      {
        get
        {
          return mCallback.DefaultMailServerAuthenticationType;
        }
      }

      public Security Security
      {
        get
        {
          // 0 maps to None, 1 to Explicit and 2 to Implicit.
          return (Security)mCallback.DefaultMailSecurityType;
        }
      }

      public string Certificate
      {
        get
        {
          return mCallback.DefaultMailServerCertificate;
        }
      }

      public string CertificatePassphrase
      {
        get
        {
          return mCallback.DefaultMailServerPassphrase;
        }
      }

      /// <summary>
      /// Connect timeout exactly as the host supplies it; no unit conversion happens here.
      /// </summary>
      public int Timeout
      {
        get
        {
          return mCallback.DefaultMailServerConnectTimeout;
        }
      }

      public bool DisableChunkingAndPipelining
      {
        get
        {
          return mCallback.DefaultMailServerDisableChunkingAndPipelining;
        }
      }

      public string EmailAddress
      {
        get
        {
          return mCallback.DefaultMailServerEmailAddress;
        }
      }

      public HttpProto HTTPProtocol
      {
        get
        {
          // 0 maps to Https and 1 to Http.
          return (HttpProto)mCallback.DefaultMailServerHTTPProtocol;
        }
      }

      public ExVersion ExchangeVersion
      {
        get
        {
          // MailExchangeVersion has no explicit values, so 0 is Exchange2007_SP1, 1 is
          // Exchange2010, and so on up to 4 for Exchange2013.
          return (ExVersion)mCallback.DefaultExchangeVersion;
        }
      }

      public bool IgnoreServerCertificate
      {
        get
        {
          return mCallback.DefaultMailServerIgnoreServerCertificate;
        }
      }

      public bool Impersonate
      {
        get
        {
          return mCallback.DefaultMailServerImpersonate;
        }
      }

      public string Url
      {
        get
        {
          return mCallback.DefaultMailServerUrl;
        }
      }

      public bool AutoDiscovery
      {
        get
        {
          return mCallback.DefaultMailServerUseAutoDiscovery;
        }
      }

      public string UserAgent
      {
        get
        {
          return mCallback.DefaultMailServerUserAgent;
        }
      }

      #endregion
    }

    #endregion

    #region Proxy Settings

    [System.Runtime.InteropServices.ComVisible(false)]
    public class ProxySettings
    {
      /// <summary>
      /// Holds the same callback as MailSettings, passed in by Settings.
      /// </summary>
      IAM10ActionPluginCallback mCallback;

      #region Constructor/Destructor
      internal ProxySettings(IAM10ActionPluginCallback callback)
      {
        mCallback = callback;
      }
      #endregion

      #region Properties
      public Proxy Type
      {
        get
        {
          // Proxy values start at 1 for None, so a host value of 0 casts to an unnamed Proxy
          // value.
          return (Proxy)mCallback.DefaultProxyType;
        }
      }

      public string Hostname
      {
        get
        {
          return mCallback.DefaultProxyHost;
        }
      }

      public int Port
      {
        get
        {
          // Port returned unchanged from the host.
          return mCallback.DefaultProxyPort;
        }
      }

      public string Username
      {
        get
        {
          return mCallback.DefaultProxyUser;
        }
      }

      public string Password
      {
        get
        {
          return mCallback.DefaultProxyPassword;
        }
      }
      #endregion
    }

    #endregion
  }
}
