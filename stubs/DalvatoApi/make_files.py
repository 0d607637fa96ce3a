#!/usr/bin/env python3
# Stand-in for the vendor's API server (stubs/DalvatoApi): makes the small binary files its data
# set serves under /files/ (PNG images, PDFs, HTML-manual zips with Default.htm, two short videos).
# The outputs are kept in data/files/; run this again only to rebuild them:
#   python3 stubs/DalvatoApi/make_files.py      (the videos need ffmpeg; they are skipped without it)
import os, shutil, struct, subprocess, zipfile, zlib

FILES = os.path.join(os.path.dirname(os.path.abspath(__file__)), "data", "files")

def png(name, rgb, w=32, h=18):
    def chunk(kind, data):
        return struct.pack(">I", len(data)) + kind + data + struct.pack(">I", zlib.crc32(kind + data) & 0xffffffff)
    raw = b"".join(b"\x00" + bytes(rgb) * w for _ in range(h))
    data = (b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", w, h, 8, 2, 0, 0, 0))
            + chunk(b"IDAT", zlib.compress(raw, 9)) + chunk(b"IEND", b""))
    open(os.path.join(FILES, name), "wb").write(data)

def pdf(name, lines):
    text = "BT /F1 14 Tf 40 780 Td 18 TL " + " ".join("(%s) '" % l.replace("(", "[").replace(")", "]") for l in lines) + " ET"
    objs = ["<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
            "<< /Length %d >>\nstream\n%s\nendstream" % (len(text), text)]
    out, offsets = "%PDF-1.4\n", []
    for i, o in enumerate(objs, 1):
        offsets.append(len(out))
        out += "%d 0 obj\n%s\nendobj\n" % (i, o)
    xref = len(out)
    out += "xref\n0 %d\n0000000000 65535 f \n" % (len(objs) + 1) + "".join("%010d 00000 n \n" % o for o in offsets)
    out += "trailer\n<< /Size %d /Root 1 0 R >>\nstartxref\n%d\n%%%%EOF\n" % (len(objs) + 1, xref)
    open(os.path.join(FILES, name), "wb").write(out.encode("latin-1"))

def manual_zip(folder):
    # The zip holds the folder's files at its root (Default.htm first), with fixed dates.
    src = os.path.join(FILES, folder)
    with zipfile.ZipFile(os.path.join(FILES, folder + ".zip"), "w", zipfile.ZIP_DEFLATED) as z:
        for f in sorted(os.listdir(src), key=lambda n: (n != "Default.htm", n)):
            info = zipfile.ZipInfo(f, (2024, 1, 1, 0, 0, 0))
            info.compress_type = zipfile.ZIP_DEFLATED
            z.writestr(info, open(os.path.join(src, f), "rb").read())

def video(name, color):
    if not shutil.which("ffmpeg"):
        print("ffmpeg not found: %s skipped" % name); return
    subprocess.run(["ffmpeg", "-y", "-loglevel", "error", "-f", "lavfi", "-i", "color=c=%s:s=64x36:d=1:r=10" % color,
                    "-c:v", "libx264", "-pix_fmt", "yuv420p", "-movflags", "+faststart", "-map_metadata", "-1",
                    os.path.join(FILES, name)], check=True)

for name, rgb in {"tree_pumps.png": (30, 90, 160), "tree_valves.png": (160, 60, 30), "tree_circulators.png": (40, 120, 200),
                  "PN1001.png": (239, 108, 14), "PN1002.png": (60, 140, 60), "PN2001.png": (120, 60, 140),
                  "badge_new.png": (220, 20, 60), "badge_updated.png": (20, 140, 220),
                  "S-1001_thumb.png": (200, 200, 200), "S-1001_preview.png": (150, 150, 150), "S-1001_v1.png": (90, 90, 90),
                  "carousel_en_1.png": (10, 60, 120), "carousel_en_2.png": (10, 120, 60),
                  "carousel_it_1.png": (0, 146, 70), "carousel_it_2.png": (206, 43, 55),
                  "tour_en_1.png": (250, 200, 0), "tour_en_2.png": (250, 150, 0),
                  "tour_it_1.png": (0, 200, 250), "tour_it_2.png": (0, 150, 250),
                  "da_intro.png": (255, 140, 0), "da_wiring.png": (70, 70, 160), "ihub_h1.png": (0, 170, 170)}.items():
    png(name, rgb)
for name, lines in {
        "PN1001_datasheet_EN.pdf": ["Circulator C25 - Datasheet", "Supply 230 V, power 45 W, max head 6 m."],
        "PN1001_datasheet_IT.pdf": ["Circolatore C25 - Scheda tecnica", "Alimentazione 230 V, potenza 45 W, prevalenza 6 m."],
        "PN1001_service_EN.pdf": ["Circulator C25 - Service manual", "Restricted: installers only."],
        "PN1001_service_IT.pdf": ["Circolatore C25 - Manuale di servizio", "Riservato: solo installatori."],
        "da_wiring_EN.pdf": ["Digital Academy - Wiring the C25", "Step 1: isolate the supply."],
        "da_wiring_IT.pdf": ["Digital Academy - Cablaggio del C25", "Passo 1: togliere l'alimentazione."]}.items():
    pdf(name, lines)
for folder in ["Install_guide_EN", "Install_guide_IT", "Programming_guide_EN", "Programming_guide_IT"]:
    manual_zip(folder)
video("da_intro_EN.mp4", "orange")
video("da_intro_IT.mp4", "green")
