// Stand-in for the Unity build of the AWS SDK, which no registry serves: only the members the
// scripts call, in their callback forms. The storage work is handed on to the NuGet packages
// AWSSDK.DynamoDBv2 and AWSSDK.Core (alias awssdk); Cognito is a sign-in service and is a plain
// stand-in. Setting: AWS_ENDPOINT_URL_DYNAMODB, the DynamoDB server the client talks to.
extern alias awssdk;

using System;
using System.Collections.Generic;
using System.Reflection;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.DocumentModel;
using Sdk = awssdk::Amazon.DynamoDBv2.Model;

namespace Amazon
{
    public static class UnityInitializer
    {
        /// <summary>
        /// Does nothing here, unlike the AWS SDK, which sets up its main-thread dispatcher on the
        /// object.
        /// </summary>
        public static void AttachToGameObject(UnityEngine.GameObject gameObject) { }
    }

    public class RegionEndpoint
    {
        public static readonly RegionEndpoint APSouth1 = new RegionEndpoint("ap-south-1");

        public RegionEndpoint(string systemName) { SystemName = systemName; }

        public string SystemName { get; }
    }
}

namespace Amazon.Util
{
    public static class AWSConfigs
    {
        public enum HttpClientOption { UnityWWW, UnityWebRequest }

        public static HttpClientOption HttpClient { get; set; }
    }
}

namespace Amazon.Runtime { }
namespace Amazon.CognitoIdentity.Model { }
namespace Amazon.DynamoDBv2.Model { }

namespace Amazon.CognitoIdentity
{
    public class AmazonCognitoIdentityResult<T>
    {
        public T Result { get; set; }
        public Exception Exception { get; set; }
    }

    /// <summary>Gives an identity id of its own, and that id as the key of its credentials.</summary>
    public class CognitoAWSCredentials : awssdk::Amazon.Runtime.AWSCredentials
    {
        readonly string identityId;

        public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region)
        {
            // The pool id is ignored and no service is called: the identity is the region name
            // plus a new GUID, unlike Cognito, which issues the identity.
            identityId = region.SystemName + ":" + Guid.NewGuid();
        }

        public void GetIdentityIdAsync(Action<AmazonCognitoIdentityResult<string>> callback)
        {
            // The callback runs at once, inside the call, rather than later as in the SDK.
            callback(new AmazonCognitoIdentityResult<string> { Result = identityId });
        }

        public override awssdk::Amazon.Runtime.ImmutableCredentials GetCredentials()
        {
            return new awssdk::Amazon.Runtime.ImmutableCredentials(identityId, "local", null);
        }
    }
}

namespace Amazon.DynamoDBv2
{
    public interface IAmazonDynamoDB
    {
        awssdk::Amazon.DynamoDBv2.IAmazonDynamoDB Sdk { get; }
    }

    public class AmazonDynamoDBClient : IAmazonDynamoDB
    {
        public AmazonDynamoDBClient(awssdk::Amazon.Runtime.AWSCredentials credentials, RegionEndpoint region)
        {
            var config = new awssdk::Amazon.DynamoDBv2.AmazonDynamoDBConfig { AuthenticationRegion = region.SystemName };
            string endpoint = Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL_DYNAMODB");
            if (endpoint != null)
                config.ServiceURL = endpoint;
            else
                config.RegionEndpoint = awssdk::Amazon.RegionEndpoint.GetBySystemName(region.SystemName);
            Sdk = new awssdk::Amazon.DynamoDBv2.AmazonDynamoDBClient(credentials, config);
        }

        public awssdk::Amazon.DynamoDBv2.IAmazonDynamoDB Sdk { get; }
    }

    public class AmazonDynamoDBResult<T>
    {
        public T Result { get; set; }
        public Exception Exception { get; set; }
    }
}

namespace Amazon.DynamoDBv2.DocumentModel
{
    public enum DynamoDBEntryConversion { V1, V2 }
}

namespace Amazon.DynamoDBv2.DataModel
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DynamoDBTableAttribute : Attribute
    {
        public DynamoDBTableAttribute(string tableName) { TableName = tableName; }

        public string TableName { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class DynamoDBPropertyAttribute : Attribute { }

    public class DynamoDBHashKeyAttribute : DynamoDBPropertyAttribute { }

    public class DynamoDBRangeKeyAttribute : DynamoDBPropertyAttribute { }

    public class DynamoDBContextConfig
    {
        public DynamoDBEntryConversion Conversion { get; set; }
    }

    /// <summary>
    /// Maps entities by their attributes: strings are stored as S, ints as N. Each call is done before it
    /// returns and its callback runs on the next frame; a failed call gives its exception to the callback.
    /// </summary>
    public class DynamoDBContext
    {
        readonly awssdk::Amazon.DynamoDBv2.IAmazonDynamoDB client;

        public DynamoDBContext(IAmazonDynamoDB client, DynamoDBContextConfig config)
        {
            // The config is ignored, so its Conversion setting has no effect here.
            this.client = client.Sdk;
        }

        public void SaveAsync<T>(T value, Action<AmazonDynamoDBResult<T>> callback)
        {
            Run(callback, () =>
            {
                var item = new Dictionary<string, Sdk.AttributeValue>();
                foreach (PropertyInfo property in Properties<T>())
                    if (property.GetValue(value) is object field)
                        item[property.Name] = ToAttribute(field);
                // Blocks until the request finishes, unlike the SDK's asynchronous call; only the
                // callback is deferred.
                client.PutItemAsync(Table<T>(), item).GetAwaiter().GetResult();
                return value;
            });
        }

        public void LoadAsync<T>(object hashKey, Action<AmazonDynamoDBResult<T>> callback)
        {
            Run(callback, () =>
            {
                var response = client.GetItemAsync(Table<T>(), Key<T>(hashKey)).GetAwaiter().GetResult();
                if (response.Item == null || response.Item.Count == 0)
                    return default;
                T value = Activator.CreateInstance<T>();
                foreach (PropertyInfo property in Properties<T>())
                    if (response.Item.TryGetValue(property.Name, out Sdk.AttributeValue field))
                        property.SetValue(value, property.PropertyType == typeof(int) ? int.Parse(field.N) : field.S);
                return value;
            });
        }

        public void DeleteAsync<T>(object hashKey, Action<AmazonDynamoDBResult<T>> callback)
        {
            Run(callback, () =>
            {
                client.DeleteItemAsync(Table<T>(), Key<T>(hashKey)).GetAwaiter().GetResult();
                return default;
            });
        }

        static string Table<T>()
        {
            return typeof(T).GetCustomAttribute<DynamoDBTableAttribute>().TableName;
        }

        static IEnumerable<PropertyInfo> Properties<T>()
        {
            foreach (PropertyInfo property in typeof(T).GetProperties())
                if (property.IsDefined(typeof(DynamoDBPropertyAttribute)))
                    yield return property;
        }

        static Dictionary<string, Sdk.AttributeValue> Key<T>(object hashKey)
        {
            foreach (PropertyInfo property in Properties<T>())
                if (property.IsDefined(typeof(DynamoDBHashKeyAttribute)))
                    return new Dictionary<string, Sdk.AttributeValue> { [property.Name] = ToAttribute(hashKey) };
            throw new InvalidOperationException(typeof(T).Name + " has no hash key");
        }

        static Sdk.AttributeValue ToAttribute(object field)
        {
            return field is int ? new Sdk.AttributeValue { N = field.ToString() } : new Sdk.AttributeValue(field.ToString());
        }

        // As the SDK's main-thread dispatcher does, the callback runs in a later frame, and an exception
        // in it is logged, not thrown.
        static void Run<T>(Action<AmazonDynamoDBResult<T>> callback, Func<T> call)
        {
            var result = new AmazonDynamoDBResult<T>();
            try { result.Result = call(); }
            catch (Exception e) { result.Exception = e; }
            UnityEngine.Engine.callbacks.Enqueue(() =>
            {
                try { callback(result); }
                catch (Exception e) { UnityEngine.Debug.LogError(e); }
            });
        }
    }
}
