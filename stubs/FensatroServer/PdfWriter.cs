// Stands in for the web service's report printer: a one-page PDF of text lines (Helvetica, WinAnsi).
using System.Text;

namespace FensatroServer
{
    static class PdfWriter
    {
        /// <summary>The first line as a title, the others below it.</summary>
        public static byte[] Page(IReadOnlyList<string> lines)
        {
            var content = new StringBuilder();
            int y = 790;
            for (int i = 0; i < lines.Count; i++, y -= i == 1 ? 28 : 15)
                content.Append($"BT /{(i == 0 ? "F2 16" : "F1 10")} Tf 50 {y} Td ({Escape(lines[i])}) Tj ET\n");
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R /F2 5 0 R >> >> /Contents 6 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica-Bold /Encoding /WinAnsiEncoding >>",
                $"<< /Length {content.Length} >>\nstream\n{content}endstream",
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            foreach (int offset in offsets)
                pdf.Append($"{offset:0000000000} 00000 n \n");
            pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            // One character is one byte (Escape keeps to WinAnsi), so lengths and offsets hold.
            return pdf.ToString().Select(ch => (byte)ch).ToArray();
        }

        /// <summary>The text in WinAnsi, one char per byte, with PDF string escapes.</summary>
        static string Escape(string text)
        {
            var result = new StringBuilder();
            foreach (char ch in text ?? "")
            {
                char b = ch switch { '€' => '\x80', '’' => '\x92', 'œ' => '\x9c', 'Œ' => '\x8c', _ => ch <= '\xff' ? ch : '?' };
                if (b == '(' || b == ')' || b == '\\')
                    result.Append('\\');
                result.Append(b == '\n' ? ' ' : b);
            }
            return result.ToString();
        }
    }
}
