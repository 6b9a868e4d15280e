// Stand-in for the native HTML engine "ComponentPro.HtmlToPdf.ext" (its cdecl pdfcnvt_* API), which is not in the
// tree. It keeps each converter's settings and hands the rendering to Debian's chromium in headless mode, driven over
// the DevTools protocol on a pipe (--remote-debugging-pipe): page size, margins, orientation, single page, viewport,
// zoom, media type, JavaScript switch, wait mode and delay, timeout, image format, quality, crop and transparency are
// passed on. It also stands in for the display device that gdi32's CreateDC/GetDeviceCaps/DeleteDC report on (a
// 96 dpi, 1024x768 screen), which the unit converters query.
// The arguments are read as HtmlToPdfConverter passes them. Result codes: 0 done, 1 failed (the reason goes to the
// message callback), 2 timed out, 3 output file not opened, 4 output file not written.
#include <cerrno>
#include <chrono>
#include <cmath>
#include <cstdio>
#include <cstdlib>
#include <cstring>
#include <fcntl.h>
#include <ftw.h>
#include <map>
#include <mutex>
#include <poll.h>
#include <signal.h>
#include <spawn.h>
#include <string>
#include <sys/wait.h>
#include <thread>
#include <unistd.h>
#include <vector>

#define EXPORT extern "C" __attribute__((visibility("default")))

typedef void (*ProgressCbk)(int);
typedef void (*MessageCbk)(const char*);
extern char** environ;

namespace {

struct Settings {
    ProgressCbk progress = nullptr;
    MessageCbk message = nullptr;
    int viewportW = 1024, viewportH = 768;
    float zoom = 1;
    bool portrait = true, singlePage = false, javascript = true, image = false, transparent = false;
    float pxToPt = 0.75f;
    int waitMode = 1, orFlag = 0, delayMs = 3000, timeoutMs = 60000;
    std::string media, format = "png";
    bool hasPage = false, hasMargins = false;
    double pageW = 0, pageH = 0, margins[4] = {0, 0, 0, 0};  // inches; margins left, top, right, bottom
    int quality = -1, cropX = 0, cropY = 0, cropW = 100000, cropH = 100000;
};

std::mutex lock;
std::map<int, Settings> converters;
int lastId = 0;
std::string logFile;

Settings* find(int id) {
    std::lock_guard<std::mutex> g(lock);
    auto it = converters.find(id);
    return it == converters.end() ? nullptr : &it->second;
}

// PageSizeUnit: Millimeter, Point, Inch, Pica, Didot, Cicero.
double toInches(float v, int unit) {
    static const double perInch[] = {25.4, 72.0, 1.0, 6.0, 25.4 / 0.376065, 25.4 / (12 * 0.376065)};
    return unit >= 0 && unit < 6 ? v / perInch[unit] : v / 72.0;
}

std::string quote(const std::string& s) {
    std::string r = "\"";
    for (unsigned char c : s) {
        if (c == '"' || c == '\\') { r += '\\'; r += (char)c; }
        else if (c < 0x20) { char b[8]; snprintf(b, sizeof b, "\\u%04x", c); r += b; }
        else r += (char)c;
    }
    return r + "\"";
}

std::string num(double v) { char b[32]; snprintf(b, sizeof b, "%.4f", v); return b; }

// Value of "key" in a DevTools message: a string (unescaped) or the raw text of a number or literal.
bool field(const std::string& msg, const std::string& key, std::string& out) {
    size_t p = msg.find("\"" + key + "\":");
    if (p == std::string::npos) return false;
    p += key.size() + 3;
    out.clear();
    if (msg[p] != '"') {
        while (p < msg.size() && msg[p] != ',' && msg[p] != '}' && msg[p] != ']') out += msg[p++];
        return true;
    }
    for (++p; p < msg.size() && msg[p] != '"'; ++p) {
        if (msg[p] == '\\' && p + 1 < msg.size()) {
            char c = msg[++p];
            if (c == 'n') out += '\n'; else if (c == 'u') { out += '?'; p += 4; } else out += c;
        } else out += msg[p];
    }
    return true;
}

bool base64(const std::string& in, std::string& out) {
    int val = 0, bits = -8;
    for (unsigned char c : in) {
        const char* alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
        const char* f = c ? strchr(alphabet, c) : nullptr;
        if (!f) break;
        val = (val << 6) + (int)(f - alphabet);
        bits += 6;
        if (bits >= 0) { out += (char)((val >> bits) & 0xFF); bits -= 8; }
    }
    return !out.empty();
}

int removeEntry(const char* path, const struct stat*, int, struct FTW*) { return remove(path); }

typedef std::chrono::steady_clock Clock;

// One chromium process and its DevTools pipe. Every wait ends at the conversion's deadline.
class Browser {
public:
    std::string error, session, dir;
    Clock::time_point deadline;
    bool timedOut = false, loaded = false;

    explicit Browser(const Settings& s) : deadline(Clock::now() + std::chrono::milliseconds(s.timeoutMs)) {
        char tmpl[] = "/tmp/htmltopdf-XXXXXX";
        if (mkdtemp(tmpl)) dir = tmpl;
        int in[2], out[2];
        if (dir.empty() || pipe2(in, O_CLOEXEC) || pipe2(out, O_CLOEXEC)) { error = "Can't start the HTML engine."; return; }
        std::vector<std::string> args = {"chromium", "--headless", "--no-sandbox", "--disable-gpu", "--disable-quic",
            "--no-first-run", "--disable-background-networking", "--disable-component-update", "--disable-sync",
            "--remote-debugging-pipe", "--user-data-dir=" + dir,
            "--window-size=" + std::to_string(s.viewportW) + "," + std::to_string(s.viewportH), "about:blank"};
        std::vector<char*> argv;
        for (auto& a : args) argv.push_back(&a[0]);
        argv.push_back(nullptr);
        posix_spawn_file_actions_t fa;
        posix_spawn_file_actions_init(&fa);
        posix_spawn_file_actions_adddup2(&fa, in[0], 3);
        posix_spawn_file_actions_adddup2(&fa, out[1], 4);
        posix_spawn_file_actions_addopen(&fa, 0, "/dev/null", O_RDONLY, 0);
        posix_spawn_file_actions_addopen(&fa, 1, "/dev/null", O_WRONLY, 0);
        posix_spawn_file_actions_addopen(&fa, 2, logFile.empty() ? "/dev/null" : logFile.c_str(),
                                         O_WRONLY | O_CREAT | O_APPEND, 0644);
        if (posix_spawnp(&pid, "chromium", &fa, nullptr, argv.data(), environ) != 0) {
            pid = -1;
            error = "Can't start chromium.";
        }
        posix_spawn_file_actions_destroy(&fa);
        close(in[0]);
        close(out[1]);
        wfd = in[1];
        rfd = out[0];
    }

    ~Browser() {
        if (pid > 0) {
            if (wfd >= 0) send("Browser.close", "{}", false);
            for (int i = 0; i < 30 && waitpid(pid, nullptr, WNOHANG) == 0; ++i) usleep(100000);
            if (kill(pid, 0) == 0) { kill(pid, SIGKILL); waitpid(pid, nullptr, 0); }
        }
        if (wfd >= 0) close(wfd);
        if (rfd >= 0) close(rfd);
        if (!dir.empty()) nftw(dir.c_str(), removeEntry, 16, FTW_DEPTH | FTW_PHYS);
    }

    // Sends a command and waits for its answer; events seen meanwhile are noted. False on error or timeout.
    bool call(const std::string& method, const std::string& params, std::string& result, bool inSession = true) {
        int id = send(method, params, inSession);
        std::string msg, value;
        while (id > 0 && read(msg)) {
            if (msg.find("\"method\":\"Page.loadEventFired\"") != std::string::npos) loaded = true;
            if (msg.compare(0, 6 + std::to_string(id).size() + 1, "{\"id\":" + std::to_string(id) + ",") != 0) continue;
            if (msg.find("\"error\":{") != std::string::npos && field(msg, "message", value)) {
                error = method + ": " + value;
                return false;
            }
            result = msg;
            return true;
        }
        return false;
    }

    bool call(const std::string& method, const std::string& params) { std::string r; return call(method, params, r); }

    bool waitForLoad() {
        std::string msg;
        while (!loaded && read(msg))
            if (msg.find("\"method\":\"Page.loadEventFired\"") != std::string::npos) loaded = true;
        return loaded;
    }

    bool sleep(int ms) {
        auto until = Clock::now() + std::chrono::milliseconds(ms);
        if (until > deadline) { std::this_thread::sleep_until(deadline); timedOut = true; return false; }
        std::this_thread::sleep_until(until);
        return true;
    }

    bool evaluate(const std::string& expression, std::string& value) {
        std::string r;
        return call("Runtime.evaluate", "{\"expression\":" + quote(expression) + ",\"returnByValue\":true}", r) &&
               field(r, "value", value);
    }

private:
    pid_t pid = -1;
    int wfd = -1, rfd = -1, nextId = 0;
    std::string buffer;

    int send(const std::string& method, const std::string& params, bool inSession) {
        int id = ++nextId;
        std::string msg = "{\"id\":" + std::to_string(id) + ",\"method\":" + quote(method) + ",\"params\":" + params;
        if (inSession && !session.empty()) msg += ",\"sessionId\":" + quote(session);
        msg += '}';
        msg += '\0';
        // A browser that has gone away must not end this process with SIGPIPE: the signal is blocked here and taken.
        sigset_t pipeSet, old;
        sigemptyset(&pipeSet);
        sigaddset(&pipeSet, SIGPIPE);
        pthread_sigmask(SIG_BLOCK, &pipeSet, &old);
        size_t done = 0;
        while (done < msg.size()) {
            ssize_t n = write(wfd, msg.data() + done, msg.size() - done);
            if (n <= 0 && errno != EINTR) break;
            if (n > 0) done += (size_t)n;
        }
        struct timespec zero = {0, 0};
        while (sigtimedwait(&pipeSet, nullptr, &zero) > 0) {}
        pthread_sigmask(SIG_SETMASK, &old, nullptr);
        if (done < msg.size()) { error = "The HTML engine stopped."; return 0; }
        return id;
    }

    bool read(std::string& msg) {
        for (;;) {
            size_t end = buffer.find('\0');
            if (end != std::string::npos) {
                msg = buffer.substr(0, end);
                buffer.erase(0, end + 1);
                return true;
            }
            long left = std::chrono::duration_cast<std::chrono::milliseconds>(deadline - Clock::now()).count();
            if (left <= 0) { timedOut = true; return false; }
            struct pollfd p = {rfd, POLLIN, 0};
            int r = poll(&p, 1, (int)left);
            if (r < 0 && errno == EINTR) continue;
            if (r == 0) { timedOut = true; return false; }
            char chunk[65536];
            ssize_t n = r > 0 ? ::read(rfd, chunk, sizeof chunk) : -1;
            if (n < 0 && errno == EINTR) continue;
            if (n <= 0) { if (error.empty()) error = "The HTML engine stopped."; return false; }
            buffer.append(chunk, (size_t)n);
        }
    }
};

// Puts a charset and the base URL into the HTML string, after its doctype so the page keeps its mode.
std::string withBase(std::string html, const char* baseUrl) {
    std::string head = "<meta charset=\"utf-8\">";
    if (baseUrl && *baseUrl) {
        std::string href;
        for (const char* c = baseUrl; *c; ++c) href += *c == '"' ? std::string("&quot;") : std::string(1, *c);
        head += "<base href=\"" + href + "\">";
    }
    size_t at = 0;
    size_t start = html.find_first_not_of(" \t\r\n");
    if (start != std::string::npos && strncasecmp(html.c_str() + start, "<!doctype", 9) == 0)
        at = html.find('>', start) + 1;
    return html.insert(at, head);
}

int render(Settings& s, const char* url, const char* html, const char* baseUrl, bool image, const char* outputFile,
           std::string& error) {
    Browser b(s);
    auto fail = [&](int code) { if (code == 2 || b.timedOut) return 2; error = b.error; return 1; };
    if (!b.error.empty()) return fail(1);
    if (s.progress) s.progress(10);
    std::string r, target;
    if (!b.call("Target.createTarget", "{\"url\":\"about:blank\"}", r, false) || !field(r, "targetId", target)) return fail(1);
    if (!b.call("Target.attachToTarget", "{\"targetId\":" + quote(target) + ",\"flatten\":true}", r, false) ||
        !field(r, "sessionId", b.session)) return fail(1);
    double scale = s.zoom > 0 ? s.zoom : 1;
    if (!b.call("Page.enable", "{}") ||
        !b.call("Emulation.setDeviceMetricsOverride", "{\"width\":" + std::to_string(s.viewportW) + ",\"height\":" +
                std::to_string(s.viewportH) + ",\"deviceScaleFactor\":" + num(image ? scale : 1) + ",\"mobile\":false}") ||
        (!s.javascript && !b.call("Emulation.setScriptExecutionDisabled", "{\"value\":true}")) ||
        (!s.media.empty() && !b.call("Emulation.setEmulatedMedia", "{\"media\":" + quote(s.media) + "}")) ||
        (image && s.transparent && !b.call("Emulation.setDefaultBackgroundColorOverride",
                                           "{\"color\":{\"r\":0,\"g\":0,\"b\":0,\"a\":0}}")))
        return fail(1);
    std::string source = url ? url : "";
    if (!url) {
        std::string path = b.dir + "/input.html";
        FILE* f = fopen(path.c_str(), "wb");
        std::string page = withBase(html ? html : "", baseUrl);
        if (!f || fwrite(page.data(), 1, page.size(), f) != page.size()) { if (f) fclose(f); error = "Can't write the HTML."; return 1; }
        fclose(f);
        source = "file://" + path;
    }
    b.loaded = false;
    if (!b.call("Page.navigate", "{\"url\":" + quote(source) + "}", r)) return fail(1);
    std::string navError;
    if (field(r, "errorText", navError) && !navError.empty()) {
        error = "Can't load " + source + ": " + navError;
        return 1;
    }
    if (s.progress) s.progress(30);
    if (!b.waitForLoad()) return fail(1);
    // Wait modes: Delay (1) waits the delay; DocumentReady (2) waits for globalVariable.statusFlag.status == 'done',
    // and with the OR flag no longer than the delay; both without the OR flag wait for the flag, then the delay.
    bool ready = (s.waitMode & 2) == 0;
    auto until = Clock::now() + std::chrono::milliseconds(s.delayMs);
    std::string value;
    while (!ready) {
        if (!b.evaluate("(function(){try{return globalVariable.statusFlag.status=='done';}catch(e){return false;}})()", value))
            return fail(1);
        ready = value == "true" || (s.orFlag && Clock::now() >= until);
        if (!ready && !b.sleep(100)) return 2;
    }
    if ((s.waitMode & 1) && !((s.waitMode & 2) && s.orFlag) && !b.sleep(s.delayMs)) return 2;
    if (s.progress) s.progress(60);
    std::string data;
    if (image) {
        std::string size;
        if (!b.evaluate("[Math.max(document.documentElement.scrollWidth," + std::to_string(s.viewportW) +
                        "),Math.max(document.documentElement.scrollHeight," + std::to_string(s.viewportH) + ")].join('x')",
                        size)) return fail(1);
        long w = 0, h = 0;
        sscanf(size.c_str(), "%ldx%ld", &w, &h);
        long x = std::min<long>(std::max(s.cropX, 0), w), y = std::min<long>(std::max(s.cropY, 0), h);
        long cw = std::min<long>(s.cropW, w - x), ch = std::min<long>(s.cropH, h - y);
        std::string format = s.format == "jpg" ? "jpeg" : s.format;
        if (format != "png" && format != "jpeg" && format != "webp") {
            error = "Unsupported image format: " + s.format;
            return 1;
        }
        std::string params = "{\"format\":" + quote(format) + ",\"captureBeyondViewport\":true,\"clip\":{\"x\":" +
            std::to_string(x) + ",\"y\":" + std::to_string(y) + ",\"width\":" + std::to_string(std::max(cw, 1L)) +
            ",\"height\":" + std::to_string(std::max(ch, 1L)) + ",\"scale\":1}";
        if (format != "png" && s.quality >= 0) params += ",\"quality\":" + std::to_string(std::min(s.quality, 100));
        if (!b.call("Page.captureScreenshot", params + "}", r)) return fail(1);
    } else {
        std::string params = "{\"printBackground\":true,\"landscape\":" + std::string(s.portrait ? "false" : "true") +
                             ",\"scale\":" + num(std::min(std::max(scale, 0.1), 2.0));
        if (s.singlePage) {
            std::string size;
            if (!b.evaluate("[document.documentElement.scrollWidth,document.documentElement.scrollHeight].join('x')", size))
                return fail(1);
            double w = 0, h = 0;
            sscanf(size.c_str(), "%lfx%lf", &w, &h);
            params += ",\"paperWidth\":" + num(w * s.pxToPt / 72) + ",\"paperHeight\":" + num(h * s.pxToPt / 72 + 0.01) +
                      ",\"marginTop\":0,\"marginBottom\":0,\"marginLeft\":0,\"marginRight\":0";
        } else {
            if (s.hasPage) params += ",\"paperWidth\":" + num(s.pageW) + ",\"paperHeight\":" + num(s.pageH);
            if (s.hasMargins)
                params += ",\"marginLeft\":" + num(s.margins[0]) + ",\"marginTop\":" + num(s.margins[1]) +
                          ",\"marginRight\":" + num(s.margins[2]) + ",\"marginBottom\":" + num(s.margins[3]);
        }
        if (!b.call("Page.printToPDF", params + "}", r)) return fail(1);
    }
    if (s.progress) s.progress(90);
    std::string encoded, bytes;
    if (!field(r, "data", encoded) || !base64(encoded, bytes)) { error = "The HTML engine returned no output."; return 1; }
    FILE* f = fopen(outputFile, "wb");
    if (!f) return 3;
    bool written = fwrite(bytes.data(), 1, bytes.size(), f) == bytes.size();
    if (fclose(f) != 0 || !written) return 4;
    if (s.progress) s.progress(100);
    return 0;
}

}  // namespace

EXPORT void pdfcnvt_Init(const char* logPath, int, const unsigned char*) {
    std::lock_guard<std::mutex> g(lock);
    logFile = logPath ? logPath : "";
}

EXPORT void pdfcnvt_Exit() {}

EXPORT int pdfcnvt_CreateConverter(ProgressCbk progress, MessageCbk message) {
    std::lock_guard<std::mutex> g(lock);
    Settings& s = converters[++lastId];
    s.progress = progress;
    s.message = message;
    return lastId;
}

EXPORT void pdfcnvt_DeleteConverter(int id) {
    std::lock_guard<std::mutex> g(lock);
    converters.erase(id);
}

EXPORT int pdfcnvt_Convert(int id, const char* url, const char* html, const char* baseUrl, int image, const char* outputFile) {
    Settings* found = find(id);
    if (!found || !outputFile) return 1;
    Settings s = *found;
    s.image = image != 0;
    std::string error;
    int code = render(s, url, html, baseUrl, s.image, outputFile, error);
    if (code == 1 && s.message) s.message(error.empty() ? "The conversion failed." : error.c_str());
    return code;
}

EXPORT void pdfcnvt_SetImageSettings(int id, const char* format, int quality, int transparent, int x, int y, int w, int h) {
    if (Settings* s = find(id)) {
        s->format = format ? format : "png";
        s->quality = quality;
        s->transparent = transparent != 0;
        s->cropX = x; s->cropY = y; s->cropW = w; s->cropH = h;
    }
}

EXPORT void pdfcnvt_SetViewportSize(int id, int w, int h) { if (Settings* s = find(id)) { s->viewportW = w; s->viewportH = h > 0 ? h : 768; } }
EXPORT void pdfcnvt_SetZoomFactor(int id, float zoom) { if (Settings* s = find(id)) s->zoom = zoom; }
EXPORT void pdfcnvt_UsePortraitOrientation(int id, int value) { if (Settings* s = find(id)) s->portrait = value != 0; }
EXPORT void pdfcnvt_PrintSinglePage(int id, int value, float w, float) { if (Settings* s = find(id)) { s->singlePage = value != 0; if (w > 0) s->pxToPt = w; } }
EXPORT void pdfcnvt_SetDelay(int id, int mode, int orFlag, int delayMs) { if (Settings* s = find(id)) { s->waitMode = mode; s->orFlag = orFlag; s->delayMs = delayMs; } }
EXPORT void pdfcnvt_SetJavascriptEnabled(int id, int value) { if (Settings* s = find(id)) s->javascript = value != 0; }
EXPORT void pdfcnvt_SetLocalStorageEnabled(int, int) {}
EXPORT void pdfcnvt_SetExtensionsEnabled(int, int) {}
EXPORT void pdfcnvt_SetMediaType(int id, const char* media) { if (Settings* s = find(id)) s->media = media ? media : ""; }
EXPORT void pdfcnvt_SetTimeout(int id, int ms) { if (Settings* s = find(id)) s->timeoutMs = ms; }
EXPORT void pdfcnvt_SetDefaultEncoding(int, const char*) {}

EXPORT void pdfcnvt_SetPageSize(int id, float w, float h, int unit) {
    if (Settings* s = find(id)) { s->hasPage = true; s->pageW = toInches(w, unit); s->pageH = toInches(h, unit); }
}

EXPORT void pdfcnvt_SetPageMargins(int id, float l, float t, float r, float b, int unit) {
    if (Settings* s = find(id)) {
        s->hasMargins = true;
        s->margins[0] = toInches(l, unit); s->margins[1] = toInches(t, unit);
        s->margins[2] = toInches(r, unit); s->margins[3] = toInches(b, unit);
    }
}

// The display device (gdi32 on Windows): a 96 dpi screen of 1024x768 pixels.
EXPORT void* CreateDC(const char*, const char*, const char*, void*) { return (void*)1; }
EXPORT int DeleteDC(void*) { return 1; }
EXPORT int GetDeviceCaps(void*, int index) {
    switch (index) {
        case 4: return 271;   // HORZSIZE, mm
        case 6: return 203;   // VERTSIZE, mm
        case 8: return 1024;  // HORZRES
        case 10: return 768;  // VERTRES
        case 88: case 90: return 96;  // LOGPIXELSX, LOGPIXELSY
        default: return 0;
    }
}
