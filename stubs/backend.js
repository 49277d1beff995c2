// Stand-in for the game's back end, run on this machine: the npm package dynalite (a real
// DynamoDB server, in memory) with the game's tables, and the leaderboard API, which is the
// game's own server and can't be had here.
// Settings: DYNAMODB_PORT (default 8000), LEADERBOARD_PORT (default 8001).
const http = require('http')
const dynalite = require('dynalite')

const host = '127.0.0.1'
const dynamoPort = Number(process.env.DYNAMODB_PORT || 8000)
const leaderboardPort = Number(process.env.LEADERBOARD_PORT || 8001)

const tables = {
  PlayerLogin: [ 'emailId' ],
  PlayerData: [ 'PlayerId' ],
  DeviceData: [ 'deviceid' ],
  ScoreBoard: [ 'Season', 'PlayerId' ],
}

// dynalite reads the signature's fields but does not check them.
function dynamo (operation, body) {
  const date = new Date().toISOString().replace(/[-:]|\.\d+/g, '')
  const data = JSON.stringify(body)
  return new Promise((resolve, reject) => {
    const req = http.request({ host, port: dynamoPort, method: 'POST', path: '/', headers: {
      'Content-Type': 'application/x-amz-json-1.0',
      'X-Amz-Target': 'DynamoDB_20120810.' + operation,
      'X-Amz-Date': date,
      Authorization: `AWS4-HMAC-SHA256 Credential=local/${date.slice(0, 8)}/ap-south-1/dynamodb/aws4_request, SignedHeaders=host;x-amz-date;x-amz-target, Signature=0`,
    } }, res => {
      let text = ''
      res.on('data', chunk => text += chunk)
      res.on('end', () => res.statusCode == 200 ? resolve(JSON.parse(text)) : reject(new Error(text)))
    })
    req.on('error', reject)
    req.end(data)
  })
}

function plain (item) {
  const out = {}
  for (const [ name, value ] of Object.entries(item)) out[name] = 'N' in value ? Number(value.N) : value.S
  return out
}

async function leaderboard (request) {
  const { PlayerId, Season } = JSON.parse(request)
  const result = await dynamo('Query', {
    TableName: 'ScoreBoard',
    KeyConditionExpression: 'Season = :season',
    ExpressionAttributeValues: { ':season': { S: Season } },
  })
  const items = result.Items.map(plain).sort((a, b) => b.Score - a.Score)
  const position = items.findIndex(item => item.PlayerId == PlayerId) + 1
  const player = items[position - 1] || { PlayerId, Score: 0, matchesPlayed: '0' }
  return { position, player, top: items.slice(0, 10) }
}

const api = http.createServer((req, res) => {
  let body = ''
  req.on('data', chunk => body += chunk)
  req.on('end', () => {
    if (req.method != 'POST' || req.url != '/dev/leaderboard') {
      res.writeHead(404).end()
      return
    }
    leaderboard(body).then(
      answer => res.writeHead(200, { 'Content-Type': 'application/json' }).end(JSON.stringify(answer)),
      error => res.writeHead(500).end(String(error.message)))
  })
})

dynalite({ createTableMs: 0 }).listen(dynamoPort, host, async () => {
  for (const [ TableName, keys ] of Object.entries(tables)) {
    await dynamo('CreateTable', {
      TableName,
      KeySchema: keys.map((AttributeName, i) => ({ AttributeName, KeyType: i ? 'RANGE' : 'HASH' })),
      AttributeDefinitions: keys.map(AttributeName => ({ AttributeName, AttributeType: 'S' })),
      ProvisionedThroughput: { ReadCapacityUnits: 5, WriteCapacityUnits: 5 },
    })
  }
  api.listen(leaderboardPort, host, () => console.log(`backend ready: DynamoDB on ${host}:${dynamoPort}, leaderboard on ${host}:${leaderboardPort}`))
})
