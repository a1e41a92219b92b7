/*
 * Plain property bags that describe one customer's backend settings, with CustomerConfiguration as
 * the root. The root holds one object per service section, plus arrays for service-bus entries and
 * endpoints. The types carry no logic or validation: every member is an auto-property, and
 * reference-typed members start null and stay null unless input or a caller sets them. Property
 * names are mostly camelCase, with some snake_case and PascalCase ones. A serializer that matches
 * by name therefore reads keys spelled the same way, unless its naming policy or case handling
 * maps them.
 */
namespace renvaZa.Tuxedo.Model.Legacy
{
    public class TuxedoBackendAzureConfig
    {
        /// <summary>
        /// The @ prefix lets the C# keyword namespace serve as an identifier; the property's actual
        /// name is namespace, which is what reflection-based serializers see.
        /// </summary>
        public string @namespace { get; set; }
        public string account { get; set; }
        public string blobContainer { get; set; }
        public string key { get; set; }
        public string messagingPassword { get; set; }
        public string messagingUsername { get; set; }
        public string requestsQueueName { get; set; }
        public string responsesQueueName { get; set; }
        public string sharedAccessKey { get; set; }
        public string storageUrl { get; set; }
    }

    public class TuxedoBackendAzureServiceBus
    {
        public string name { get; set; }
        public string primaryConnectionString { get; set; }
        public string primaryKey { get; set; }
        public string secondaryConnectionString { get; set; }
        public string secondaryKey { get; set; }
    }

    public class TuxedoBackendElasticSearchConfig
    {
        public string host { get; set; }
        public string indexPrefix { get; set; }
        /// <summary>
        /// The port is held as text here, unlike the int port in TuxedoBackendRedisConfigConfig, so
        /// a JSON number may not bind with a strict serializer, and callers must parse it
        /// themselves if they need a number.
        /// </summary>
        public string port { get; set; }
    }

    public class TuxedoBackendEndpointsAgent
    {
        public string alias { get; set; }
        public string branch { get; set; }
        public string host { get; set; }
    }

    public class TuxedoBackendEndpointsEnduser
    {
        public string host { get; set; }
        public string id { get; set; }
        public string idCMS { get; set; }
        public string idChannel { get; set; }
        public string title { get; set; }
    }

    public class TuxedoBackendEndpoints
    {
        /// <summary>
        /// Both arrays stay null when no entries are given, so code that walks them must handle
        /// null as well as zero length.
        /// </summary>
        public TuxedoBackendEndpointsAgent[] agent { get; set; }
        public TuxedoBackendEndpointsEnduser[] enduser { get; set; }
    }

    public class TuxedoBackendFirebaseConfigServiceAccount
    {
        /// <summary>
        /// These snake_case names bind only to keys spelled the same way, underscores included,
        /// unless a naming policy maps them.
        /// </summary>
        public string auth_provider_x509_cert_url { get; set; }
        public string auth_uri { get; set; }
        public string client_email { get; set; }
        public string client_id { get; set; }
        public string client_x509_cert_url { get; set; }
        public string private_key { get; set; }
        public string private_key_id { get; set; }
        public string project_id { get; set; }
        public string token_uri { get; set; }
        public string type { get; set; }
    }

    public class TuxedoFirebaseConfig
    {
        public string ApiKey { get; set; }
        public string AuthDomain { get; set; }
        public string DatabaseURL { get; set; }
        public string MessagingSenderId { get; set; }
        public string ProjectId { get; set; }
        public string StorageBucket { get; set; }
    }

    /// <summary>
    /// Adds legacyKey and a service-account block to the PascalCase client settings inherited from
    /// TuxedoFirebaseConfig, so one object mixes both casing styles.
    /// </summary>
    public class TuxedoBackendFirebaseConfig : TuxedoFirebaseConfig
    {
        public string legacyKey { get; set; }
        public TuxedoBackendFirebaseConfigServiceAccount serviceAccount { get; set; }
    }

    public class TuxedoBackendMailchimpConfig
    {
        public string clientId { get; set; }
        public string clientSecret { get; set; }
    }

    public class TuxedoBackendMiscConfig
    {
        public string googlePlaceApi { get; set; }
        public string googlePlaceApiWeb { get; set; }
        /// <summary>
        /// These timing values are strings with no unit or format enforced here; any conversion to
        /// a number or duration is left to whoever reads them.
        /// </summary>
        public string heartbeatAlertInterval { get; set; }
        public string heartbeatMessageInterval { get; set; }
        public string reservationExpiryDelay { get; set; }
    }

    public class TuxedoBackendMysqlConfig
    {
        public string database { get; set; }
        public string host { get; set; }
        public string password { get; set; }
        public string username { get; set; }
    }

    /// <summary>
    /// Describes one Redis connection and is reused for both the inventory and messages entries of
    /// TuxedoBackendRedisConfig; port is the only numeric field and defaults to 0 when absent.
    /// </summary>
    public class TuxedoBackendRedisConfigConfig
    {
        public string auth { get; set; }
        public string database { get; set; }
        public string flushDb { get; set; }
        public int port { get; set; }
        public string url { get; set; }
    }

    public class TuxedoBackendRedisConfig
    {
        public TuxedoBackendRedisConfigConfig inventory { get; set; }
        public TuxedoBackendRedisConfigConfig messages { get; set; }
    }

    public class TuxedoBackendScannerConfig
    {
        public string password { get; set; }
        public string url { get; set; }
        public string username { get; set; }
    }

    public class TuxedoBackendSendGridConfig
    {
        public string apiKey { get; set; }
    }

    public class TuxedoBackendVersions
    {
        public string agentsNode { get; set; }
        public string backendCSharp { get; set; }
        public string backendCSharpLauncher { get; set; }
        public string tuxedoApplication { get; set; }
        public string tuxedoEndUser { get; set; }
    }

    public class TuxedoBackendVmConfig
    {
        public string host { get; set; }
        public string ip { get; set; }
        public string localIp { get; set; }
        public string name { get; set; }
    }

    /// <summary>
    /// Root of the configuration: clientName plus one section per backend service. Any section
    /// missing from the input remains null, so each must be null-checked before use.
    /// </summary>
    public class CustomerConfiguration
    {
        public string clientName { get; set; }
        public TuxedoBackendAzureConfig azureConfig { get; set; }
        /// <summary>
        /// An array rather than a single object, so several service-bus entries can be listed; it
        /// is null when none are given.
        /// </summary>
        public TuxedoBackendAzureServiceBus[] azureServiceBus { get; set; }
        public TuxedoBackendElasticSearchConfig elasticSearchConfig { get; set; }
        public TuxedoBackendEndpoints endpoints { get; set; }
        public TuxedoBackendFirebaseConfig firebaseConfig { get; set; }
        public TuxedoBackendMailchimpConfig mailchimpConfig { get; set; }
        public TuxedoBackendMiscConfig miscConfig { get; set; }
        public TuxedoBackendMysqlConfig mysqlConfig { get; set; }
        public TuxedoBackendRedisConfig redisConfig { get; set; }
        public TuxedoBackendScannerConfig scannerConfig { get; set; }
        public TuxedoBackendSendGridConfig sendGridConfig { get; set; }
        public TuxedoBackendVersions versions { get; set; }
        public TuxedoBackendVmConfig vmConfig { get; set; }
    }

}
