// Stands in for a MongoDB server, which these machines cannot run. It speaks the part of the
// MongoDB wire protocol that MongoDB.Driver sends for PharmaCommon's calls: the handshake
// (OP_QUERY isMaster, answered with OP_REPLY), then OP_MSG commands: hello, find (field equality,
// $and, $eq, limit), insert, update ($set, multi) and delete (limit 0 or 1). Other commands are
// answered ok. Collections are kept in memory per database, in insertion order.
using System.Net;
using System.Net.Sockets;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

namespace MongoStandIn;

public sealed class WireServer
{
    private const int OpReply = 1, OpQuery = 2004, OpMsg = 2013;

    private readonly TcpListener listener;
    private readonly Dictionary<string, List<BsonDocument>> collections = new();
    private int connections;

    public WireServer(int port)
    {
        listener = new TcpListener(IPAddress.Loopback, port);
    }

    public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

    public void Start()
    {
        listener.Start();
        _ = AcceptAsync();
    }

    private async Task AcceptAsync()
    {
        while (true)
        {
            var client = await listener.AcceptTcpClientAsync();
            _ = Task.Run(() => ServeAsync(client));
        }
    }

    private async Task ServeAsync(TcpClient client)
    {
        var connectionId = Interlocked.Increment(ref connections);
        using (client)
        {
            var stream = client.GetStream();
            var header = new byte[16];
            try
            {
                while (true)
                {
                    await stream.ReadExactlyAsync(header);
                    var body = new byte[BitConverter.ToInt32(header, 0) - 16];
                    await stream.ReadExactlyAsync(body);
                    var requestId = BitConverter.ToInt32(header, 4);
                    var opCode = BitConverter.ToInt32(header, 12);
                    if (opCode == OpQuery)
                        await stream.WriteAsync(Message(requestId, OpReply, Handle(ReadQuery(body), connectionId)));
                    else if (opCode == OpMsg)
                        await stream.WriteAsync(Message(requestId, OpMsg, Handle(ReadMsg(body), connectionId)));
                    else
                        return;
                }
            }
            catch (Exception e) when (e is EndOfStreamException or IOException)
            {
            }
        }
    }

    // OP_QUERY: flags, full collection name, skip, number to return, then the query document.
    private static BsonDocument ReadQuery(byte[] body)
    {
        var start = Array.IndexOf(body, (byte)0, 4) + 9;
        return ReadDocument(body, start);
    }

    // OP_MSG: flags, then sections: kind 0 is the command body, kind 1 a named sequence of documents.
    private static BsonDocument ReadMsg(byte[] body)
    {
        var end = (BitConverter.ToInt32(body, 0) & 1) == 1 ? body.Length - 4 : body.Length;
        var command = new BsonDocument();
        var sequences = new List<BsonElement>();
        for (var i = 4; i < end;)
        {
            if (body[i++] == 0)
            {
                command = ReadDocument(body, i);
                i += BitConverter.ToInt32(body, i);
                continue;
            }
            var sectionEnd = i + BitConverter.ToInt32(body, i);
            var nameEnd = Array.IndexOf(body, (byte)0, i + 4);
            var documents = new BsonArray();
            for (var d = nameEnd + 1; d < sectionEnd; d += BitConverter.ToInt32(body, d))
                documents.Add(ReadDocument(body, d));
            sequences.Add(new BsonElement(System.Text.Encoding.UTF8.GetString(body, i + 4, nameEnd - i - 4), documents));
            i = sectionEnd;
        }
        foreach (var sequence in sequences)
            command[sequence.Name] = sequence.Value;
        return command;
    }

    private static BsonDocument ReadDocument(byte[] buffer, int start) =>
        BsonSerializer.Deserialize<BsonDocument>(new MemoryStream(buffer, start, BitConverter.ToInt32(buffer, start)));

    private static byte[] Message(int responseTo, int opCode, BsonDocument reply)
    {
        var stream = new MemoryStream();
        var writer = new BinaryWriter(stream);
        writer.Write(0);
        writer.Write(0);
        writer.Write(responseTo);
        writer.Write(opCode);
        if (opCode == OpReply)
        {
            writer.Write(0);
            writer.Write(0L);
            writer.Write(0);
            writer.Write(1);
        }
        else
        {
            writer.Write(0);
            writer.Write((byte)0);
        }
        writer.Write(reply.ToBson());
        writer.Flush();
        var bytes = stream.ToArray();
        BitConverter.TryWriteBytes(bytes.AsSpan(0, 4), bytes.Length);
        return bytes;
    }

    private BsonDocument Handle(BsonDocument command, int connectionId)
    {
        var name = command.GetElement(0).Name;
        var database = command.GetValue("$db", "admin").AsString;
        lock (collections)
        {
            switch (name.ToLowerInvariant())
            {
                case "ismaster":
                case "hello":
                    return new BsonDocument
                    {
                        { "helloOk", true }, { "ismaster", true }, { "isWritablePrimary", true },
                        { "maxBsonObjectSize", 16 * 1024 * 1024 }, { "maxMessageSizeBytes", 48000000 },
                        { "maxWriteBatchSize", 100000 }, { "localTime", DateTime.UtcNow },
                        { "logicalSessionTimeoutMinutes", 30 }, { "connectionId", connectionId },
                        { "minWireVersion", 0 }, { "maxWireVersion", 21 }, { "readOnly", false }, { "ok", 1.0 }
                    };
                case "find":
                    return Find(database, command);
                case "insert":
                    return Insert(database, command);
                case "update":
                    return Update(database, command);
                case "delete":
                    return Delete(database, command);
                default:
                    return new BsonDocument("ok", 1.0);
            }
        }
    }

    private List<BsonDocument> Collection(string database, BsonDocument command)
    {
        var key = database + "." + command[0].AsString;
        if (!collections.TryGetValue(key, out var documents))
            collections[key] = documents = new List<BsonDocument>();
        return documents;
    }

    private BsonDocument Find(string database, BsonDocument command)
    {
        var filter = command.GetValue("filter", new BsonDocument()).AsBsonDocument;
        var found = Collection(database, command).Where(d => Matches(d, filter));
        var limit = Math.Abs(command.GetValue("limit", 0).ToInt32());
        if (limit > 0)
            found = found.Take(limit);
        var cursor = new BsonDocument
        {
            { "firstBatch", new BsonArray(found) }, { "id", 0L }, { "ns", database + "." + command[0].AsString }
        };
        return new BsonDocument { { "cursor", cursor }, { "ok", 1.0 } };
    }

    private BsonDocument Insert(string database, BsonDocument command)
    {
        var documents = command["documents"].AsBsonArray.Select(d => d.AsBsonDocument).ToList();
        foreach (var document in documents.Where(d => !d.Contains("_id")))
            document.InsertAt(0, new BsonElement("_id", ObjectId.GenerateNewId()));
        Collection(database, command).AddRange(documents);
        return new BsonDocument { { "n", documents.Count }, { "ok", 1.0 } };
    }

    private BsonDocument Update(string database, BsonDocument command)
    {
        var count = 0;
        foreach (BsonDocument update in command["updates"].AsBsonArray)
        {
            var matched = Collection(database, command).Where(d => Matches(d, update["q"].AsBsonDocument));
            if (!update.GetValue("multi", false).ToBoolean())
                matched = matched.Take(1);
            foreach (var document in matched)
            {
                foreach (var set in update["u"]["$set"].AsBsonDocument)
                    document[set.Name] = set.Value;
                count++;
            }
        }
        return new BsonDocument { { "n", count }, { "nModified", count }, { "ok", 1.0 } };
    }

    private BsonDocument Delete(string database, BsonDocument command)
    {
        var count = 0;
        var documents = Collection(database, command);
        foreach (BsonDocument delete in command["deletes"].AsBsonArray)
        {
            var matched = documents.Where(d => Matches(d, delete["q"].AsBsonDocument)).ToList();
            if (delete.GetValue("limit", 0).ToInt32() == 1)
                matched = matched.Take(1).ToList();
            documents.RemoveAll(matched.Contains);
            count += matched.Count;
        }
        return new BsonDocument { { "n", count }, { "ok", 1.0 } };
    }

    private static bool Matches(BsonDocument document, BsonDocument filter)
    {
        foreach (var element in filter)
        {
            if (element.Name == "$and")
            {
                if (!element.Value.AsBsonArray.All(f => Matches(document, f.AsBsonDocument)))
                    return false;
                continue;
            }
            var expected = element.Value is BsonDocument { ElementCount: 1 } op && op.GetElement(0).Name == "$eq"
                ? op[0]
                : element.Value;
            var actual = document.GetValue(element.Name, BsonNull.Value);
            if (!(actual.IsNumeric && expected.IsNumeric ? actual.ToDouble() == expected.ToDouble() : actual.Equals(expected)))
                return false;
        }
        return true;
    }
}
