/*
 * Maps four DynamoDB tables onto classes for the SDK's object persistence model, whose attributes
 * mark each table's hash key, optional range key and stored properties; saving an item with an
 * existing key replaces that item.
 */
using Amazon.DynamoDBv2.DataModel;
using Amazon.CognitoIdentity;
using Amazon.CognitoIdentity.Model;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.DocumentModel;
using Amazon.DynamoDBv2.Model;
using Amazon.Runtime;
using Amazon;

/// <summary>
/// Season and PlayerId make the key, so the table holds one item per player and season; saving
/// again for the same player and season replaces that player's item.
/// </summary>
[DynamoDBTable("ScoreBoard")]
public class LeaderBoardEntity
{
    [DynamoDBHashKey]
    public string Season { get; set; }
    /// <summary>
    /// Within one season, items are addressed and ordered by PlayerId.
    /// </summary>
    [DynamoDBRangeKey]
    public string PlayerId { get; set; }
    [DynamoDBProperty]
    public int Score { get; set; }
    [DynamoDBProperty]
    public string matchesPlayed { get; set; }
    [DynamoDBProperty]
    public string PlayerName { get; set; }
}

[DynamoDBTable("PlayerData")]
public class PlayerEntity
{

    /// <summary>
    /// PlayerId alone is the key, so each player has at most one PlayerData item.
    /// </summary>
    [DynamoDBHashKey]
    public string PlayerId { get; set; }
    [DynamoDBProperty]
    public int PlayerScore { get; set; }
    [DynamoDBProperty]
    public string PlayerName { get; set; }
    [DynamoDBProperty]
    public string PlayerEmail { get; set; }
    [DynamoDBProperty]
    public string PlayerPassword { get; set; }
    [DynamoDBProperty]
    public int PlayerPhoneNumber { get; set; }
    [DynamoDBProperty]
    public string deviceId { get; set; }
    [DynamoDBProperty]
    public int matchPlayed { get; set; }

}

[DynamoDBTable("PlayerLogin")]
public class PlayerLogin
{
    /// <summary>
    /// Keyed by emailId, so each email maps to one login item that carries the PlayerId used as a
    /// key in the other tables.
    /// </summary>
    [DynamoDBHashKey]
    public string emailId { get; set; }
    [DynamoDBProperty]
    public string PlayerName { get; set; }
    [DynamoDBProperty]
    public string PlayerId { get; set; }
    [DynamoDBProperty]
    public string PlayerPassword { get; set; }

}

[DynamoDBTable("DeviceData")]
public class DeviceEntity
{
    /// <summary>
    /// One item per device id, holding a PlayerId alongside that device's score and match count.
    /// </summary>
    [DynamoDBHashKey]
    public string deviceid { get; set; }
    [DynamoDBProperty]
    public string PlayerId { get; set; }
    [DynamoDBProperty]
    public int PlayerScore { get; set; }
    [DynamoDBProperty]
    public int matchPlayed { get; set; }
}
