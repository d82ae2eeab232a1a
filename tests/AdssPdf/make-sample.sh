#!/bin/sh
# Writes sample inputs for a manual run of the 001 console start (Signing.PDF.Test_Main) into DIR:
# in.pdf (one page with an empty signature field "Signature1", made with the iTextSharp port),
# sig.png (blank hand-signature image) and appearance.xml. Usage: make-sample.sh BIN_DIR DIR, where BIN_DIR
# is the build output of 001; then, with the signer.cer that the ADSS stand-in writes where it runs,
#   mono BIN_DIR/ComDallanixADSSClientAPI.exe DIR/in.pdf DIR/out.pdf DIR/sig.png DIR/appearance.xml signer.cer http://localhost:8777/adss/signing/dss
set -e
BIN=$(cd "$1" && pwd); mkdir -p "$2"; OUT=$(cd "$2" && pwd)
SRC=$(mktemp -d)
cat > "$SRC/make.cs" <<'CS'
using System; using System.IO;
using iTextSharp.text; using iTextSharp.text.pdf;
class MakeSample {
    static void Main(string[] a) {
        MemoryStream ms = new MemoryStream();
        Document doc = new Document(PageSize.A4);
        PdfWriter.GetInstance(doc, ms);
        doc.Open(); doc.Add(new Paragraph("Sample document to sign")); doc.Close();
        MemoryStream withField = new MemoryStream();
        PdfStamper stamper = new PdfStamper(new PdfReader(ms.ToArray()), withField);
        stamper.AddSignature("Signature1", 1, 50, 650, 250, 750);
        stamper.Close();
        File.WriteAllBytes(Path.Combine(a[0], "in.pdf"), withField.ToArray());
        using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(40, 20))
            bmp.Save(Path.Combine(a[0], "sig.png"), System.Drawing.Imaging.ImageFormat.Png);
        File.WriteAllText(Path.Combine(a[0], "appearance.xml"),
            "<SignatureAppearance name=\"sample\" width=\"200\" height=\"100\"><Border showBorder=\"true\"><Color R=\"0\" G=\"0\" B=\"0\"/></Border><Fields>" +
            "<Field name=\"SIGNED_BY\" labelName=\"Signed by\" showLabel=\"true\" border=\"false\"><Position x=\"5\" y=\"5\" width=\"190\" height=\"20\"/><Font name=\"Helvetica\" size=\"10\"><Color R=\"0\" G=\"0\" B=\"0\"/></Font></Field>" +
            "<Field name=\"HAND_SIGNATURE\" labelName=\"\" showLabel=\"false\" border=\"true\"><Position x=\"5\" y=\"30\" width=\"100\" height=\"50\"/><Border><Color R=\"0\" G=\"0\" B=\"0\"/></Border></Field>" +
            "</Fields></SignatureAppearance>");
    }
}
CS
mcs -nologo -out:"$BIN/make-sample.exe" -r:"$BIN/iTextSharp.LGPLv2.Core.dll" -r:System.Drawing -r:Facades/netstandard.dll "$SRC/make.cs"
mono "$BIN/make-sample.exe" "$OUT"
rm -rf "$SRC" "$BIN/make-sample.exe"
echo "sample written to $OUT"
