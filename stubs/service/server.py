#!/usr/bin/env python3
"""Stand-in for the voice studio service, which cannot be had here.

Python standard library only, state in memory, seed data in seed.json beside this file.
Start: python3 server.py PORT [--token-lifetime SECONDS] [--latest-version V] [--min-version V]
It binds 127.0.0.1. Every answer is computed from the request and the stored state; the renderer
is a stand-in that writes a WAV whose length follows the text, the rate and the pauses.
"""
import argparse
import base64
import datetime
import io
import json
import math
import re
import secrets
import struct
import threading
import time
import urllib.request
import zipfile
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from pathlib import Path
from urllib.parse import parse_qs, unquote, urlsplit

SEED = json.loads((Path(__file__).parent / "seed.json").read_text(encoding="utf-8"))
PAUSE_SECONDS = {"x-weak": 0.25, "weak": 0.5, "medium": 1.0, "strong": 1.5, "x-strong": 2.0}
SAMPLE_RATE = 8000
LOCK = threading.RLock()


class State:
    def __init__(self, token_lifetime):
        self.token_lifetime = token_lifetime
        self.id_tokens = {}  # idToken -> expiry (epoch seconds)
        self.refresh_tokens = set(SEED["refreshTokens"])
        self.workspaces = {w["workspaceId"]: dict(w, audioRenderSeconds=0.0, additionalUsedSeconds=0.0) for w in SEED["workspaces"]}
        self.voices = {v["voiceId"]: v for g in SEED["voiceGroups"] for v in g["voices"]}
        self.projects = {p["projectId"]: dict(p, blockOrder=[], blockProps={}, subBlockOrder={}, subBlocks={}, pronunciations=[])
                         for p in SEED["projects"]}
        self.pronunciations = []  # the user's own list
        self.audio = {}  # path -> bytes
        self.exports = {}  # taskId -> {"projectId", "polls"}
        self.events = []

    def issue_id_token(self):
        token = secrets.token_hex(16)
        self.id_tokens[token] = time.time() + self.token_lifetime
        return token

    def token_alive(self, token):
        return token in self.id_tokens and self.id_tokens[token] > time.time()


# ---------------------------------------------------------------- audio

def wav(seconds, pitch_hz=220.0, silent_spans=()):
    """16-bit mono WAV: a tone while speaking, silence inside the given (start, end) spans."""
    count = int(seconds * SAMPLE_RATE)
    frames = bytearray()
    for i in range(count):
        t = i / SAMPLE_RATE
        silent = any(a <= t < b for a, b in silent_spans)
        value = 0 if silent else int(3000 * math.sin(2 * math.pi * pitch_hz * t))
        frames += struct.pack("<h", value)
    header = b"RIFF" + struct.pack("<I", 36 + len(frames)) + b"WAVEfmt " + struct.pack(
        "<IHHIIHH", 16, 1, 1, SAMPLE_RATE, SAMPLE_RATE * 2, 2, 16) + b"data" + struct.pack("<I", len(frames))
    return header + bytes(frames)


def pause_seconds(text):
    match = re.fullmatch(r"\[pause ([a-z-]+|[0-9.]+s)\]", text.strip())
    if not match:
        return 0.0
    value = match.group(1)
    return float(value[:-1]) if value.endswith("s") else PAUSE_SECONDS.get(value, 0.0)


def spoken(phrase):
    """What a phrase says: its alternate when it carries a pronunciation, else its text."""
    return phrase.get("alt") if phrase.get("alt") is not None else (phrase.get("text") or "")


def render_audio(phrases, rate, pitch):
    """Speech lasts 1/15 s per spoken character at rate 0, faster or slower by rate percent."""
    speed = max(0.1, 1 + (rate or 0) / 100.0)
    spans, position = [], 0.0
    for phrase in phrases:
        if phrase.get("isPause"):
            length = pause_seconds(phrase.get("text") or "")
            spans.append((position, position + length))
        else:
            length = len(spoken(phrase).strip()) / 15.0 / speed
        position += length
    return round(position, 3), wav(position, 220.0 * (1 + (pitch or 0) / 100.0), spans)


def text_of(phrases):
    return " ".join(spoken(p).strip() for p in phrases if not p.get("isPause") and spoken(p).strip())


# ---------------------------------------------------------------- projects

def project_view(state, project):
    blocks = []
    for block_id in project["blockOrder"]:
        props = project["blockProps"].get(block_id)
        if props is None:
            continue
        sub_blocks = [dict(project["subBlocks"][s]) for s in project["subBlockOrder"].get(block_id, []) if s in project["subBlocks"]]
        blocks.append({"blockId": block_id, "pitch": props.get("pitch", 0), "rate": props.get("rate", 0),
                       "style": props.get("style", ""), "volume": props.get("volume", 0),
                       "voice": state.voices.get(props.get("voiceId")), "subBlocks": sub_blocks})
    return {"projectId": project["projectId"], "projectName": project["projectName"], "blocks": blocks,
            "pronunciations": project["pronunciations"], "responseCode": "SUCCESS"}


def render_failure(state, workspace, voice_id, phrases, length):
    voice = state.voices.get(voice_id)
    if voice is None:
        return "VOICE_NOT_FOUND"
    if voice.get("decommissioningDate") and voice["decommissioningDate"] < datetime.date.today().isoformat():
        return "DECOMMISSIONED_VOICE_ERROR"
    if any(ord(c) < 32 for p in phrases for c in (p.get("text") or "") + (p.get("alt") or "")):
        return "INCOMPATIBLE_CHARACTER_ERROR"
    limits = workspace["limits"]
    if not limits["unlimitedPlan"] and workspace["audioRenderSeconds"] + length > limits["maxTotalAudioSeconds"] + limits["additionalSeconds"]:
        return "VGT_EXCEEDED_ERROR"
    return None


def srt(state, project):
    def stamp(seconds):
        ms = int(round(seconds * 1000))
        return "%02d:%02d:%02d,%03d" % (ms // 3600000, ms // 60000 % 60, ms // 1000 % 60, ms % 1000)
    entries, position = [], 0.0
    for block_id in project["blockOrder"]:
        for sub_block_id in project["subBlockOrder"].get(block_id, []):
            sub_block = project["subBlocks"].get(sub_block_id)
            if sub_block and sub_block.get("renderExists"):
                end = position + sub_block["renderLength"]
                entries.append("%d\n%s --> %s\n%s\n" % (len(entries) + 1, stamp(position), stamp(end), text_of(sub_block["phrasePropertiesList"])))
                position = end
    return "\n".join(entries)


# ---------------------------------------------------------------- HTTP

class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"
    state = None

    def log_message(self, *args):
        pass

    def root(self):
        return "http://%s/" % self.headers.get("Host")

    def reply(self, status, body=None, content_type="application/json"):
        data = body if isinstance(body, bytes) else json.dumps(body).encode() if body is not None else b""
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def body(self):
        length = int(self.headers.get("Content-Length") or 0)
        raw = self.rfile.read(length) if length else b""
        return json.loads(raw) if raw else None

    def do_GET(self):
        self.route("GET")

    def do_POST(self):
        self.route("POST")

    def route(self, method):
        url = urlsplit(self.path)
        path = unquote(re.sub(r"/+", "/", url.path).strip("/"))
        query = {k: v[0] for k, v in parse_qs(url.query).items()}
        body = self.body() if method == "POST" else None
        with LOCK:
            status, answer, content_type = self.dispatch(method, path, query, body)
        self.reply(status, answer, content_type)

    def dispatch(self, method, path, query, body):
        state = self.state
        parts = path.split("/")
        json_type = "application/json"
        if method == "GET" and path == "studio/login":
            return self.login(query)
        if method == "POST" and path == "v1/token":
            if query.get("grant_type") == "refresh_token" and query.get("refresh_token") in state.refresh_tokens:
                return 200, {"id_token": state.issue_id_token()}, json_type
            return 400, {"error": {"message": "INVALID_REFRESH_TOKEN"}}, json_type
        if method == "GET" and path == "windows/check-ppt-version":
            return 200, {"latestVersion": self.server.latest_version, "minVersionRequired": self.server.min_version}, json_type
        if method == "GET" and len(parts) == 3 and parts[:2] == ["public-assets", "voice"]:
            voice = next((v for v in state.voices.values() if v["avatar"] + ".mp3" == parts[2]), None)
            if voice is None:
                return 404, {"message": "Not found"}, json_type
            return 200, wav(1.0, 180.0 + 20 * (sum(map(ord, voice["voiceId"])) % 10)), "audio/wav"
        if method == "GET" and parts[0] == "audio":
            audio = state.audio.get(path)
            return (200, audio, "audio/wav") if audio is not None else (404, {"message": "Not found"}, json_type)
        if method == "GET" and parts[0] == "exports":
            data = state.audio.get(path)
            return (200, data, "application/zip") if data is not None else (404, {"message": "Not found"}, json_type)
        if parts[0] in ("Prod", "generic"):
            if not state.token_alive(self.headers.get("idToken")):
                return 401, {"message": "Session expired"}, json_type
            return self.service(method, parts[1:], body, query, parts[0])
        return 404, {"message": "Not found"}, json_type

    def login(self, query):
        """Does what the sign-in page does: new tokens posted back to the add-in's local port."""
        port = int(base64.b64decode(query["port"]).decode())
        refresh = secrets.token_hex(16)
        self.state.refresh_tokens.add(refresh)
        tokens = json.dumps({"idToken": self.state.issue_id_token(), "refreshToken": refresh}).encode()

        def post_back():
            target = "http://localhost:%d/" % port
            for _ in range(100):
                try:
                    urllib.request.urlopen(urllib.request.Request(target, method="OPTIONS"), timeout=5).read()
                    break
                except OSError:
                    time.sleep(0.1)
            request = urllib.request.Request(target, data=tokens, method="POST", headers={"Content-Type": "application/json"})
            urllib.request.urlopen(request, timeout=5).read()

        threading.Thread(target=post_back, daemon=True).start()
        return 200, b"<html><body>Signed in. You can return to PowerPoint.</body></html>", "text/html"

    def service(self, method, parts, body, query, area):
        state = self.state
        ok = {"responseCode": "SUCCESS"}
        json_type = "application/json"
        workspace_id = self.headers.get("workspaceId")
        route = "/".join(parts)
        if area == "generic":
            if method == "GET" and route == "user/state":
                return 200, SEED["user"], json_type
            if method == "GET" and route == "list-workspaces":
                keys = ("workspaceId", "displayName", "pricingPlan", "pricingPlanDisplayName")
                return 200, [{k: w[k] for k in keys} for w in state.workspaces.values()], json_type
            if method == "GET" and parts[:2] == ["user", "voices"] and len(parts) == 3:
                return 200, {"voiceGroups": SEED["voiceGroups"]}, json_type
            if method == "POST" and route == "send-event":
                state.events.append(body)
                return 200, ok, json_type
            return 404, {"message": "Not found"}, json_type

        if method == "POST" and route == "ppt/state":
            workspace = state.workspaces.get(workspace_id)
            if workspace is None:
                return 400, {"message": "Unknown workspace"}, json_type
            data = {k: v for k, v in workspace.items() if k not in ("workspaceId", "displayName")}
            data["totalProjects"] = sum(1 for p in state.projects.values() if p["workspaceId"] == workspace_id)
            return 200, {"data": data}, json_type
        if method == "POST" and parts[:2] == ["ppt", "project"] and len(parts) == 3:
            return self.project_details(parts[2], workspace_id, body)
        if route.startswith("v2/pronunciation/"):
            return self.pronunciation(method, parts[2:], body, query)

        # project-scoped calls: v2/project/{id}/..., project/{id}/...
        offset = 1 if parts[0] == "v2" else 0
        if len(parts) < offset + 3 or parts[offset] != "project":
            return 404, {"message": "Not found"}, json_type
        project = state.projects.get(parts[offset + 1])
        if project is None:
            return 200, {"responseCode": "PROJECT_NOT_FOUND"}, json_type
        if workspace_id is not None and workspace_id != project["workspaceId"]:
            return 401, {"message": "Unauthorized", "responseCode": "ACCESS_DENIED"}, json_type
        action = parts[offset + 2:]
        handler = getattr(self, "project_" + action[0].replace("-", "_"), None)
        if method != "POST" and action[0] != "export-text-file-status" or handler is None:
            return 404, {"message": "Not found"}, json_type
        return handler(project, body, action[1:])

    def project_details(self, project_id, workspace_id, body):
        state = self.state
        if project_id == "New project":
            workspace = state.workspaces.get(workspace_id)
            if workspace is None:
                return 400, {"message": "Unknown workspace"}, "application/json"
            total = sum(1 for p in state.projects.values() if p["workspaceId"] == workspace_id)
            if total >= workspace["limits"]["maxTotalProjects"]:
                return 400, {"message": "Too many projects created"}, "application/json"
            project_id = "prj" + secrets.token_hex(6)
            state.projects[project_id] = {"projectId": project_id, "projectName": Path(body or "Untitled").stem,
                                          "workspaceId": workspace_id, "blockOrder": [], "blockProps": {},
                                          "subBlockOrder": {}, "subBlocks": {}, "pronunciations": []}
        project = state.projects.get(project_id)
        if project is None:
            return 200, {"responseCode": "PROJECT_NOT_FOUND"}, "application/json"
        if workspace_id != project["workspaceId"]:
            return 401, {"message": "Unauthorized", "responseCode": "ACCESS_DENIED"}, "application/json"
        return 200, project_view(state, project), "application/json"

    # --- sync

    def project_sync_order(self, project, body, rest):
        project["blockOrder"] = list(body)
        return 200, {"responseCode": "SUCCESS"}, "application/json"

    def project_sync_block_properties(self, project, body, rest):
        for block_id, props in body.items():
            if props.get("action") == "DELETE":
                project["blockProps"].pop(block_id, None)
            else:
                project["blockProps"][block_id] = {k: props.get(k) for k in ("voiceId", "pitch", "rate", "volume", "style")}
        return 200, {"responseCode": "SUCCESS"}, "application/json"

    def project_sync_sub_block_order(self, project, body, rest):
        project["subBlockOrder"].update({k: list(v) for k, v in body.items()})
        return 200, {"responseCode": "SUCCESS"}, "application/json"

    def project_sync_sub_block_properties(self, project, body, rest):
        for sub_block_id, props in body.items():
            if props.get("action") == "DELETE":
                project["subBlocks"].pop(sub_block_id, None)
                continue
            sub_block = project["subBlocks"].setdefault(sub_block_id, {
                "subBlockId": sub_block_id, "paraType": "TEXT", "audioUrl": None, "downloadUrl": None, "renderLength": 0,
                "renderFailureReason": None, "renderExists": False, "renderStatus": "IDLE", "renderVersion": 0})
            sub_block["phrasePropertiesList"] = props.get("phrasePropertiesList") or []
            sub_block["paraType"] = props.get("paraType") or "TEXT"
            sub_block["text"] = text_of(sub_block["phrasePropertiesList"])
            sub_block["needsRendering"] = True
        return 200, {"responseCode": "SUCCESS"}, "application/json"

    # --- render

    def project_render_sub_blocks(self, project, body, rest):
        workspace = self.state.workspaces[project["workspaceId"]]
        renders = project.setdefault("renders", {})
        for sub_block_id, render in body.items():
            phrases = (render.get("subBlockProperties") or {}).get("phrasePropertiesList") or []
            block = render.get("blockProperties") or {}
            length, audio = render_audio(phrases, block.get("rate"), block.get("pitch"))
            renders[sub_block_id] = {"version": render.get("renderVersion", 0), "phrases": phrases, "polls": 0,
                                     "length": length, "audio": audio,
                                     "failure": render_failure(self.state, workspace, block.get("voiceId"), phrases, length)}
        return 200, {"responseCode": "SUCCESS"}, "application/json"

    def project_render_sub_blocks_status(self, project, body, rest):
        workspace = self.state.workspaces[project["workspaceId"]]
        renders = project.setdefault("renders", {})
        answer = {}
        for sub_block_id in body:
            render = renders.get(sub_block_id)
            if render is None:
                answer[sub_block_id] = {"subBlockId": sub_block_id, "renderStatus": "DOES_NOT_EXIST", "renderVersion": 0}
                continue
            render["polls"] += 1
            status = ["QUEUED", "PROCESSING"][render["polls"] - 1] if render["polls"] < 3 else ("FAILED" if render["failure"] else "DONE")
            # Until the render settles, the sub-block still carries its previous version.
            version = render["version"] if render["polls"] >= 3 else project["subBlocks"].get(sub_block_id, {}).get("renderVersion", 0)
            entry = {"subBlockId": sub_block_id, "paraType": "TEXT", "renderStatus": status, "renderVersion": version,
                     "phrasePropertiesList": render["phrases"], "text": text_of(render["phrases"]), "renderExists": False,
                     "renderLength": 0, "rtf": 0.1, "synthesisTimeInSeconds": 1}
            if status == "FAILED":
                entry["renderFailureReason"] = render["failure"]
            if status == "DONE":
                audio_path = "audio/%s/%s/%d.wav" % (project["projectId"], sub_block_id, render["version"])
                if audio_path not in self.state.audio:
                    self.state.audio[audio_path] = render["audio"]
                    workspace["audioRenderSeconds"] += render["length"]
                entry.update(audioUrl=self.root() + audio_path, downloadUrl=self.root() + audio_path,
                             renderExists=True, renderLength=render["length"])
                sub_block = project["subBlocks"].setdefault(sub_block_id, {"subBlockId": sub_block_id})
                sub_block.update({k: v for k, v in entry.items() if k not in ("rtf", "synthesisTimeInSeconds")}, needsRendering=False)
            answer[sub_block_id] = entry
        return 200, {"userAudioRenderSeconds": workspace["audioRenderSeconds"],
                     "userAdditionalUsedSeconds": workspace["additionalUsedSeconds"], "subBlocks": answer}, "application/json"

    # --- pronunciations

    def project_check_pronunciation(self, project, body, rest):
        if not rest or rest[0] not in self.state.voices:
            return 200, {"responseCode": "VOICE_NOT_FOUND"}, "application/json"
        _, audio = render_audio([{"text": body.get("alternate") or body.get("word") or ""}], 0, 0)
        audio_path = "audio/pronunciation/%s.wav" % secrets.token_hex(8)
        self.state.audio[audio_path] = audio
        return 200, {"responseCode": "SUCCESS", "url": self.root() + audio_path}, "application/json"

    def project_save_pronunciations_bulk(self, project, body, rest):
        project["pronunciations"] = body.get("projectPronunciations") or []
        return 200, {"responseCode": "SUCCESS"}, "application/json"

    def pronunciation(self, method, parts, body, query):
        state = self.state
        if method == "POST" and parts == ["sync", "PRIVATE"]:
            state.pronunciations = list(body)
            return 200, {"responseCode": "SUCCESS"}, "application/json"
        if method == "GET" and parts == ["library"]:
            by_language = {}
            for p in state.pronunciations:
                language = (state.voices.get(p.get("voiceId")) or {}).get("language", "Unknown")
                by_language.setdefault(language, []).append(p)
            return 200, {"privateSuggestionsByLanguage": by_language}, "application/json"
        if method == "GET" and len(parts) == 2 and parts[0] == "suggest":
            word = (query.get("word") or "").lower()
            personal = [{"alt": p["alternate"], "ipa": None if p.get("sayAs") else p["alternate"], "tags": ["personal"], "voiceId": p.get("voiceId")}
                        for p in state.pronunciations if (p.get("word") or "").lower() == word]
            dictionary = [dict(s, voiceId=parts[1]) for s in SEED["lexicon"].get(word, [])]
            return 200, {"responseCode": "SUCCESS", "dictionary": dictionary, "personalList": personal, "sharedList": [],
                         "numerics": [], "abbreviations": [], "interjections": [], "others": []}, "application/json"
        return 404, {"message": "Not found"}, "application/json"

    # --- export

    def project_export_transcription_file(self, project, body, rest):
        task_id = "tsk" + secrets.token_hex(6)
        self.state.exports[task_id] = {"projectId": project["projectId"], "polls": 0}
        return 200, {"taskId": task_id}, "application/json"

    def project_export_text_file_status(self, project, body, rest):
        task = self.state.exports.get(rest[0] if rest else None)
        if task is None or task["projectId"] != project["projectId"]:
            return 404, {"message": "Not found"}, "application/json"
        task["polls"] += 1
        if task["polls"] == 1:
            return 200, {"exportStatus": "RUNNING"}, "application/json"
        text = srt(self.state, project)
        if not text:
            return 200, {"exportStatus": "FAILED"}, "application/json"
        buffer = io.BytesIO()
        with zipfile.ZipFile(buffer, "w") as archive:
            archive.writestr(project["projectName"] + ".srt", text)
        path = "exports/%s.zip" % rest[0]
        self.state.audio[path] = buffer.getvalue()
        return 200, {"exportStatus": "COMPLETED", "downloadUrl": self.root() + path}, "application/json"


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("port", type=int)
    parser.add_argument("--token-lifetime", type=float, default=3600, help="seconds an id token lives")
    parser.add_argument("--latest-version", default="1.0.0.0")
    parser.add_argument("--min-version", default="1.0.0.0")
    args = parser.parse_args()
    Handler.state = State(args.token_lifetime)
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    server.latest_version, server.min_version = args.latest_version, args.min_version
    print("voice studio stand-in on http://127.0.0.1:%d/" % args.port, flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
