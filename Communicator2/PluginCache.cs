/*
 * Keeps one process-wide set of plugin instances tied to a user's credentials. setCredentials
 * creates or replaces the singleton, and getSingleton hands it out. Each typed getter loads its
 * plugin on first use through getConfiguredPlugin, which reads the app setting for that key and
 * asks PluginLoader for an instance built with the stored credentials. dispose calls Dispose on
 * every cached plugin that implements IDisposable.
 */
using System;
using DradeRo;

namespace Communicator2
{
  public class PluginCache
  {
    //-------------------------------------
    public static void setCredentials (UserCredentials userCredentials)
    {
      // Compared by reference: a new credentials object, even with equal content, discards the
      // cache and all loaded plugins without disposing them.
      if (singleton_ == null
        || (object)userCredentials != (object)singleton_.userCredentials_) {
        singleton_ = new PluginCache(userCredentials);
      }
    }

    //-------------------------------------
    private PluginCache (UserCredentials userCredentials)
    {
      userCredentials_ = userCredentials;
    }

    //-------------------------------------
    public static PluginCache getSingleton ()
    {
      if (singleton_ == null) {
        // setCredentials must run before any plugin is requested.
        throw new Exception("PluginCache.setCredentials has not been called yet");
      }
      return singleton_;
    }

    //-------------------------------------
    public NormalProvider getNormalProvider ()
    {
      if (normalProvider_ == null) {
        // Loaded lazily and cached. A "none" setting returns null, so a later call tries to load
        // it again and gets null once more.
        normalProvider_ = (NormalProvider)getConfiguredPlugin("NormalProvider");
      }
      return normalProvider_;
    }

    //-------------------------------------
    public RelatedEntityProvider getRelatedEntityProvider ()
    {
      if (relatedEntityProvider_ == null) {
        // Same lazy pattern as the other getters; the cast yields null for a disabled plugin and
        // throws InvalidCastException if the configured plugin is not a RelatedEntityProvider.
        relatedEntityProvider_ = (RelatedEntityProvider)getConfiguredPlugin("RelatedEntityProvider");
      }
      return relatedEntityProvider_;
    }

    //-------------------------------------
    public DocumentProvider getDocumentProvider ()
    {
      if (documentProvider_ == null) {
        documentProvider_ = (DocumentProvider)getConfiguredPlugin("DocumentProvider");
      }
      return documentProvider_;
    }

    //-------------------------------------
    public DocumentModelProvider getDocumentModelProvider ()
    {
      if (documentModelProvider_ == null) {
        documentModelProvider_ = (DocumentModelProvider)getConfiguredPlugin("DocumentModelProvider");
      }
      return documentModelProvider_;
    }

    //-------------------------------------
    public AudioProvider getAudioProvider ()
    {
      if (audioProvider_ == null) {
        audioProvider_ = (AudioProvider)getConfiguredPlugin("AudioProvider");
      }
      return audioProvider_;
    }

    //-------------------------------------
    public DocumentSubmitter getDocumentSubmitter ()
    {
      if (documentSubmitter_ == null) {
        documentSubmitter_ = (DocumentSubmitter)getConfiguredPlugin("DocumentSubmitter");
      }
      return documentSubmitter_;
    }

    //-------------------------------------
    public CredentialVerifier getCredentialVerifier ()
    {
      if (credentialVerifier_ == null) {
        credentialVerifier_ = (CredentialVerifier)getConfiguredPlugin("CredentialVerifier");
      }
      return credentialVerifier_;
    }

    //-------------------------------------
    public void dispose ()
    {
      // The fields are not cleared, so a getter called after dispose returns the disposed instance
      // instead of loading a new one.
      tryToDispose(credentialVerifier_);
      tryToDispose(documentProvider_);
      tryToDispose(documentModelProvider_);
      tryToDispose(normalProvider_);
      tryToDispose(relatedEntityProvider_);
      tryToDispose(audioProvider_);
      tryToDispose(documentSubmitter_);
    }

    //-------------------------------------
    private void tryToDispose (object obj)
    {
      // A field that is still null fails the is test, so plugins that were never loaded are
      // skipped.
      if (obj is IDisposable) {
        ((IDisposable)obj).Dispose();
      }
    }

    //-------------------------------------
    private object getConfiguredPlugin (string configKey)
    {
      string configVal = System.Configuration.ConfigurationSettings.AppSettings[configKey];
      // "none" disables the plugin; callers get null.
      if (configVal != null && configVal == "none") {
        return null;
      }
      // With no setting, the default is the Cds implementation named after the key in
      // DradaTec.dll.
      string defaultConfigVal = "DradaTec.dll#DradaTec.Cds" + configKey;

      // For the key "AudioProvider" with no setting, the location string is
      // "DradaTec.dll#DradaTec.CdsAudioProvider".
      PluginLocation location =
        PluginLoader.parseLocationString(configVal != null ? configVal : defaultConfigVal);
      // Each call goes to the loader; the per-key caching is done by the getters, not here.
      return PluginLoader.getInstance(location, userCredentials_);
    }

    //-------------------------------------
    static private PluginCache singleton_;
    /// <summary>
    /// The reference that setCredentials compares against, and the credentials handed to every
    /// plugin this cache loads.
    /// </summary>
    UserCredentials userCredentials_;

    /// <summary>
    /// Filled on first request like the other plugin fields;
    /// JobListPollingServer.getTranscriberObjectId reaches the verifier through this cache.
    /// </summary>
    DradeRo.CredentialVerifier credentialVerifier_;
    // these are created lazily:
    DradeRo.DocumentProvider documentProvider_;
    DradeRo.DocumentModelProvider documentModelProvider_;
    DradeRo.NormalProvider normalProvider_;
    DradeRo.RelatedEntityProvider relatedEntityProvider_;
    DradeRo.AudioProvider audioProvider_;
    DradeRo.DocumentSubmitter documentSubmitter_;
  }
}
