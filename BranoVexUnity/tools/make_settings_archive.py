#!/usr/bin/env python3
"""Builds the localization settings archive the game ships in Resources (a plain ustar tar, as
ALArchiveUnity parses it) from the files in settings_archive/: app.zallezo and <AppId>/<language>.json.
Run: python3 make_settings_archive.py  (writes ../../Stories/Resources/ZallezoSettings.bytes)"""
import io, os, tarfile

HERE = os.path.dirname(os.path.abspath(__file__))
SOURCE = os.path.join(HERE, 'settings_archive')
TARGET = os.path.join(HERE, '..', '..', 'Stories', 'Resources', 'ZallezoSettings.bytes')

def entry(name, kind, data=b''):
    info = tarfile.TarInfo(name)
    info.type, info.size, info.mtime, info.mode = kind, len(data), 0, 0o755 if kind == tarfile.DIRTYPE else 0o644
    return info, io.BytesIO(data) if data else None

out = io.BytesIO()
with tarfile.open(fileobj=out, mode='w', format=tarfile.USTAR_FORMAT) as tar:
    tar.addfile(*entry('.', tarfile.DIRTYPE))
    for folder, dirs, files in os.walk(SOURCE):
        dirs.sort()
        rel = os.path.relpath(folder, SOURCE)
        if rel != '.':
            tar.addfile(*entry('./' + rel.replace(os.sep, '/'), tarfile.DIRTYPE))
        for name in sorted(files):
            with open(os.path.join(folder, name), 'rb') as f:
                data = f.read()
            path = name if rel == '.' else rel.replace(os.sep, '/') + '/' + name
            tar.addfile(*entry('./' + path, tarfile.REGTYPE, data))
with open(TARGET, 'wb') as f:
    f.write(out.getvalue())
print(TARGET, len(out.getvalue()), 'bytes')
