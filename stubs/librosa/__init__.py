"""Sostituto di librosa (nessun registro raggiungibile qui la distribuisce): solo load(path, sr, mono),
come lo chiama py_backend/guide_generator.py. Decodifica con soundfile, ricampiona con scipy."""
from math import gcd

import numpy as np
import soundfile as sf
from scipy.signal import resample_poly


def load(path, sr=22050, mono=True):
    """Restituisce (campioni float32, rate): 1-D se mono, altrimenti (canali, campioni); sr=None tiene il rate del file."""
    y, rate = sf.read(path, dtype="float32", always_2d=True)
    y = y.T
    if mono or y.shape[0] == 1:
        y = y.mean(axis=0)
    if sr and sr != rate:
        g = gcd(sr, rate)
        y = resample_poly(y, sr // g, rate // g, axis=-1).astype(np.float32)
        rate = sr
    return y, rate
