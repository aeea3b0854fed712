"""Backend della traccia guida di DorteNia: mescola alla base la voce (facoltativa) al volume indicato e salva l'MP3.

    guide_generator.py <base> <voce> <out> <volume %>
"""
import os
import sys

import librosa
import numpy as np
import soundfile as sf


def main(base, voce, out, volume):
    if not os.path.isfile(base):
        print("ERRORE: base non trovata: " + base, file=sys.stderr)
        return 1
    y, sr = librosa.load(base, sr=None, mono=False)
    mix = np.atleast_2d(y).copy()
    if voce:
        v, _ = librosa.load(voce, sr=sr, mono=True)
        v = v[:mix.shape[1]]
        mix[:, :len(v)] += v * (float(volume) / 100.0)
    # Riduce il mix solo se andrebbe in clipping
    picco = np.abs(mix).max()
    if picco > 1.0:
        mix /= picco
    sf.write(out, mix.T, sr, format="MP3")
    print("Traccia guida creata: " + out)
    return 0


if __name__ == "__main__":
    sys.exit(main(*sys.argv[1:5]))
