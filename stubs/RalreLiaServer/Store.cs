// Stand-in for the product's REST server: the in-memory store behind it and the JSON helpers
// of its routes. It keeps the JSON the client sends, generically, per project.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ClosedXML.Excel;
using Microsoft.AspNetCore.Http;

namespace RalreLia.Stubs.Server
{
    /// <summary>
    /// One list of JSON rows (a module's items, notes, links, dashboards or messages) with its
    /// own id counter; Owner and Seen record who created a row and who has read it.
    /// </summary>
    public class Table
    {
        private int _lastId;
        public List<JsonObject> Rows { get; } = new();
        public Dictionary<int, string> Owner { get; } = new();
        public HashSet<string> Seen { get; } = new();
        public int NextId() => ++_lastId;

        public JsonObject Find(string idName, int id) => Rows.FirstOrDefault(x => Json.Int(x, idName) == id);

        /// <summary>
        /// Saves a row: with no id (0) it is added with the next one, else it replaces the stored
        /// row of its id. The answer is the id, or 0 when there is no stored row of that id.
        /// </summary>
        public int Save(string idName, JsonObject row)
        {
            var id = Json.Int(row, idName);
            if (id == 0)
            {
                row[idName] = id = NextId();
            }
            else if (Rows.RemoveAll(x => Json.Int(x, idName) == id) == 0)
            {
                return 0;
            }
            Rows.Add(row);
            return id;
        }

        public bool Remove(string idName, int id) => Rows.RemoveAll(x => Json.Int(x, idName) == id) > 0;

        /// <summary>Adds a copy of each row of another table, ids kept, and counts on from its last id.</summary>
        public void CopyFrom(Table other)
        {
            Rows.AddRange(other.Rows.Select(Json.Obj));
            _lastId = Math.Max(_lastId, other._lastId);
        }
    }

    /// <summary>The tables of every project, keyed "projectId/name", under one lock.</summary>
    public class Store
    {
        private readonly Dictionary<string, Table> _tables = new(StringComparer.OrdinalIgnoreCase);

        public T With<T>(int projectId, string name, Func<Table, T> work)
        {
            lock (_tables)
            {
                var key = $"{projectId}/{name}";
                if (!_tables.TryGetValue(key, out var table))
                {
                    _tables[key] = table = new Table();
                }
                return work(table);
            }
        }
    }

    /// <summary>JSON helpers; property names are matched without regard to case.</summary>
    public static class Json
    {
        public static readonly JsonNodeOptions Options = new() { PropertyNameCaseInsensitive = true };
        private static readonly JsonSerializerOptions Output = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        /// <summary>
        /// The request body. Some calls send their JSON inside a JSON string (Crud.UpdateAsync,
        /// UpdateMany, the *Specific link calls), so such a string is read once more.
        /// </summary>
        public static async Task<JsonNode> BodyAsync(HttpRequest request)
        {
            var text = await new StreamReader(request.Body).ReadToEndAsync();
            var node = string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text, Options);
            return node is JsonValue value && value.TryGetValue(out string inner) && inner.TrimStart() is ['{' or '[', ..] ? JsonNode.Parse(inner, Options) : node;
        }

        public static async Task<List<int>> IdsAsync(HttpRequest request) => Ids(await BodyAsync(request));
        public static List<int> Ids(JsonNode node) => node is JsonArray array ? array.Select(x => (int)x).ToList() : new List<int>();
        public static List<JsonObject> Objects(JsonNode node) => node is JsonArray array ? array.Select(Obj).ToList() : new List<JsonObject>();
        public static JsonObject Obj(JsonNode node) => node?.DeepClone() as JsonObject ?? new JsonObject(Options);
        public static string Str(JsonNode node, string name) => node?[name] is JsonValue v ? v.ToString() : null;
        public static bool Flag(JsonNode node, string name) => node?[name] is JsonValue v && v.TryGetValue(out bool b) && b;
        public static bool HasText(JsonObject item, string text) => item.Any(p => p.Value is JsonValue v && v.ToString().Contains(text, StringComparison.OrdinalIgnoreCase));
        public static bool Header(HttpRequest request, string name) => bool.TryParse(request.Headers[name].ToString(), out var b) && b;
        public static JsonArray Array(IEnumerable<JsonNode> nodes) => new(nodes.Select(x => x?.DeepClone()).ToArray());
        public static IResult Send(JsonNode node, int status = 200) => Results.Text(node?.ToJsonString(Output) ?? "null", "application/json", null, status);

        /// <summary>
        /// The cells of an uploaded sheet, row by row: the worksheet of that name of an Excel file
        /// (ImportContract FileType 1; the first one if it has none of that name), else the lines of
        /// a CSV file (quoted cells may hold commas).
        /// </summary>
        public static List<List<string>> Cells(IFormFile file, int fileType, string sheetName = null)
        {
            using var stream = file.OpenReadStream();
            if (fileType == 1)
            {
                using var workbook = new XLWorkbook(stream);
                var sheet = workbook.Worksheets.TryGetWorksheet(sheetName ?? "", out var named) ? named : workbook.Worksheets.First();
                var columns = sheet.LastColumnUsed()?.ColumnNumber() ?? 0;
                return Enumerable.Range(1, sheet.LastRowUsed()?.RowNumber() ?? 0).Select(r => Enumerable.Range(1, columns).Select(c => sheet.Cell(r, c).GetFormattedString()).ToList()).ToList();
            }
            return new StreamReader(stream).ReadToEnd().Split('\n').Select(x => x.TrimEnd('\r'))
                .Select(line => line.Length == 0 ? new List<string>() : Regex.Matches(line, "(?<=^|,)(\"(?:[^\"]|\"\")*\"|[^,]*)").Select(m => m.Value.StartsWith('"') ? m.Value[1..^1].Replace("\"\"", "\"") : m.Value).ToList()).ToList();
        }

        /// <summary>An import's rows (Cells) from StartDataRowIndex on, each with its index; blank rows are left out.</summary>
        public static IEnumerable<(int Row, List<string> Cells)> DataRows(IFormFile file, int fileType, string sheetName, int start)
        {
            return Cells(file, fileType, sheetName).Select((cells, row) => (row, cells)).Skip(start).Where(x => x.cells.Any(c => c.Length > 0));
        }

        public static int Int(JsonNode node, string name)
        {
            return node?[name] is JsonValue v && (v.TryGetValue(out int i) || v.TryGetValue(out string s) && int.TryParse(s, out i)) ? i : 0;
        }

        /// <summary>
        /// The product's MsMessage reply: Header, Status (MsMessageStatus: 1 Success, 2 Warning,
        /// 3 Error) and Tag.
        /// </summary>
        public static IResult Message(string header, int status = 1, JsonNode tag = null, int httpStatus = 200)
        {
            return Send(new JsonObject { ["Header"] = header, ["Status"] = status, ["Tag"] = tag }, httpStatus);
        }
    }
}
