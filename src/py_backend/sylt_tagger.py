"""Backend del tag karaoke di DorteNia: scrive e legge il frame SYLT (testo sincronizzato) di un MP3 con mutagen.

    sylt_tagger.py write <mp3> <json> [--meta-from <mp3>]
    sylt_tagger.py read <mp3> [<json_out>] [--lyrics-out <txt>]

Il JSON è un array di {"time": secondi, "text": "..."}.
"""
import argparse
import json
import sys

from mutagen import MutagenError
from mutagen.id3 import ID3, ID3NoHeaderError, SYLT, Encoding


def errore(messaggio):
    print("ERRORE: " + messaggio, file=sys.stderr)
    sys.exit(1)


def tag_di(mp3):
    try:
        return ID3(mp3)
    except ID3NoHeaderError:
        return ID3()


def scrivi(mp3, json_in, meta_from):
    try:
        with open(json_in, encoding="utf-8") as f:
            righe = [(str(r["text"]), int(round(float(r["time"]) * 1000))) for r in json.load(f)]
        tag = tag_di(mp3)
        if meta_from:
            for frame in tag_di(meta_from).values():
                tag.add(frame)
    except (OSError, ValueError, TypeError, KeyError, MutagenError) as e:
        errore("file mancante o JSON non valido: %s" % e)
    if not righe:
        errore("nessuna riga nel JSON " + json_in)
    tag.delall("SYLT")
    tag.add(SYLT(encoding=Encoding.UTF8, format=2, type=1, text=righe))
    tag.save(mp3)
    print("Tag SYLT scritto: %d righe." % len(righe))


def leggi(mp3, json_out, lyrics_out):
    try:
        righe = ID3(mp3).getall("SYLT")[0].text
    except Exception:
        errore("nessun tag SYLT in " + mp3)
    for testo, ms in righe:
        print("[%02d:%02d.%02d] %s" % (ms // 60000, ms // 1000 % 60, ms // 10 % 100, testo))
    if json_out:
        with open(json_out, "w", encoding="utf-8") as f:
            json.dump([{"time": ms / 1000.0, "text": testo} for testo, ms in righe], f, ensure_ascii=False, indent=2)
    if lyrics_out:
        with open(lyrics_out, "w", encoding="utf-8") as f:
            f.writelines(testo + "\n" for testo, _ in righe)


def main():
    parser = argparse.ArgumentParser()
    comandi = parser.add_subparsers(dest="comando", required=True)
    w = comandi.add_parser("write")
    w.add_argument("mp3")
    w.add_argument("json")
    w.add_argument("--meta-from")
    r = comandi.add_parser("read")
    r.add_argument("mp3")
    r.add_argument("json_out", nargs="?")
    r.add_argument("--lyrics-out")
    a = parser.parse_args()
    if a.comando == "write":
        scrivi(a.mp3, a.json, a.meta_from)
    else:
        leggi(a.mp3, a.json_out, a.lyrics_out)


if __name__ == "__main__":
    main()
