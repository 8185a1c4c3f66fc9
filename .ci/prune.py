#!/usr/bin/env python3
"""Developer tool: leaves out of a part's csproj the files that do not compile yet.

  python3 .ci/prune.py PART/PART.csproj [--reset]

Builds the project, adds a <Compile Remove="…"/> line for each of its own files that has an error,
and builds again until none is left. --reset first drops the Remove lines that carry no comment
(the files that did not compile yet), so that what now compiles comes back; a Remove line with a
comment after it (a copy, or another version: see README) stays.
"""
import os, re, subprocess, sys

proj = os.path.abspath(sys.argv[1])
pdir = os.path.dirname(proj)
err = re.compile(r"^(.*?\.cs)\(\d+,\d+\): error ")

def lines():
    return open(proj, encoding="utf-8").read().split("\n")

def write(ls):
    open(proj, "w", encoding="utf-8").write("\n".join(ls))

if "--reset" in sys.argv:
    write([l for l in lines() if not (l.strip().startswith("<Compile Remove=") and "<!--" not in l)])

for round in range(60):
    r = subprocess.run(["dotnet", "build", proj, "-nologo", "-clp:NoSummary", "-v:q"],
                       capture_output=True, text=True)
    bad = set()
    for l in r.stdout.splitlines():
        m = err.match(l.strip())
        if m and os.path.abspath(m.group(1)).startswith(pdir + os.sep):
            bad.add(os.path.relpath(os.path.abspath(m.group(1)), pdir))
    if not bad:
        print("round", round, "ok" if r.returncode == 0 else "fails outside its own files:\n" + r.stdout[-3000:])
        break
    ls = lines()
    i = max((k for k, l in enumerate(ls) if "<Compile Remove" in l), default=None)
    if i is None:
        i = ls.index("</Project>")
        ls[i:i] = ["  <ItemGroup>", "  </ItemGroup>"]
        i += 1
    else:
        i += 1
    ls[i:i] = [f'    <Compile Remove="{b}" />' for b in sorted(bad)]
    write(ls)
    print("round", round, "left out", len(bad))
