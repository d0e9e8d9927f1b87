// Stand-in backend: signature images (PNG drawn from the captured strokes) and plain PDFs of completed forms.
using System.Globalization;
using System.IO.Compression;
using System.Text;

namespace Veltenex.StubServer;

static class Media
{
    public static string Type(string path) => Path.GetExtension(path ?? "").ToLowerInvariant() switch
    {
        ".png" => "image/png", ".jpg" or ".jpeg" => "image/jpeg", ".pdf" => "application/pdf", ".txt" => "text/plain", ".mp4" => "video/mp4",
        _ => "application/octet-stream",
    };

    // Draws "x,y" points, one a line, with "-1,-1" between strokes, scaled into a 400x200 white image.
    public static byte[] SignaturePng(string signData)
    {
        const int W = 400, H = 200, Pad = 10;
        var strokes = new List<List<(double X, double Y)>> { new() };
        foreach (var line in (signData ?? "").Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            var parts = line.Split(',');
            // A point written with decimal commas, "12,5,30,0", splits into four parts and is
            // rejoined as "12.5" and "30.0".
            if (parts.Length == 4) parts = [parts[0] + "." + parts[1], parts[2] + "." + parts[3]];
            if (parts.Length != 2 || !double.TryParse(parts[0], CultureInfo.InvariantCulture, out var x) || !double.TryParse(parts[1], CultureInfo.InvariantCulture, out var y)) continue;
            if (x == -1 && y == -1) strokes.Add(new());
            else strokes[^1].Add((x, y));
        }
        var all = strokes.SelectMany(s => s).ToList();
        var pixels = Enumerable.Repeat((byte)255, W * H).ToArray();
        if (all.Count > 0)
        {
            double minX = all.Min(p => p.X), minY = all.Min(p => p.Y);
            var scale = Math.Min((W - 2 * Pad) / Math.Max(1, all.Max(p => p.X) - minX), (H - 2 * Pad) / Math.Max(1, all.Max(p => p.Y) - minY));
            foreach (var stroke in strokes)
                for (int i = 0; i < stroke.Count; i++)
                {
                    var (ax, ay) = stroke[Math.Max(0, i - 1)];
                    var (bx, by) = stroke[i];
                    var steps = (int)Math.Max(1, Math.Max(Math.Abs(bx - ax), Math.Abs(by - ay)) * scale);
                    for (int s = 0; s <= steps; s++)
                    {
                        int px = Pad + (int)((ax + (bx - ax) * s / steps - minX) * scale), py = Pad + (int)((ay + (by - ay) * s / steps - minY) * scale);
                        for (int d = 0; d < 4; d++)
                        {
                            int qx = px + d % 2, qy = py + d / 2;
                            if (qx < W && qy < H) pixels[qy * W + qx] = 0;
                        }
                    }
                }
        }
        var raw = new MemoryStream();
        using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            for (int y = 0; y < H; y++) { z.WriteByte(0); z.Write(pixels, y * W, W); }
        var png = new MemoryStream();
        png.Write([137, 80, 78, 71, 13, 10, 26, 10]);
        Chunk(png, "IHDR", [.. BigEndian(W), .. BigEndian(H), 8, 0, 0, 0, 0]);
        Chunk(png, "IDAT", raw.ToArray());
        Chunk(png, "IEND", []);
        return png.ToArray();
    }

    static void Chunk(Stream s, string type, byte[] data)
    {
        byte[] typed = [.. Encoding.ASCII.GetBytes(type), .. data];
        uint crc = 0xFFFFFFFF;
        foreach (var b in typed)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
        }
        s.Write(BigEndian(data.Length));
        s.Write(typed);
        s.Write(BigEndian((int)~crc));
    }

    static byte[] BigEndian(int v) => [(byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v];

    // A one-page PDF with the given lines of text.
    public static byte[] TextPdf(IEnumerable<string> lines)
    {
        static string Escape(string s) => new string((s ?? "").Select(ch => ch < 128 ? ch : '?').ToArray()).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
        var text = "BT /F1 11 Tf 50 760 Td 15 TL " + string.Join(" ", lines.Select(l => $"({Escape(l)}) '")) + " ET";
        string[] objects =
        [
            "<< /Type /Catalog /Pages 2 0 R >>", "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>", $"<< /Length {text.Length} >>\nstream\n{text}\nendstream",
        ];
        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        // Offsets are counted in characters. They match byte offsets only because Escape keeps all
        // text ASCII.
        for (int i = 0; i < objects.Length; i++) { offsets.Add(pdf.Length); pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n"); }
        var xref = pdf.Length;
        pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
        foreach (var o in offsets) pdf.Append($"{o:D10} 00000 n \n");
        pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return Encoding.ASCII.GetBytes(pdf.ToString());
    }
}
