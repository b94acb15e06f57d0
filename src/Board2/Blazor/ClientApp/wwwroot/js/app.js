// Global functions the client calls through IJSRuntime.

// Analytics tag stand-in: events are only written to the console.
window.gtag = function () { console.debug("gtag", ...arguments); };

// Runs once the root layout has rendered: the start-up notice is no longer needed.
window.initApp = function () {
    const loading = document.getElementById("blazor-loading");
    if (loading) loading.style.display = "none";
};

function video(id) { return document.getElementById(id); }

window.reloadVideo = function (objectId) { video(objectId)?.load(); };
window.startVideo = function (elementId) { video(elementId)?.play()?.catch(() => { }); };
window.stopVideo = function (elementId) { video(elementId)?.pause(); };

window.focusElement = function (id) { document.getElementById(id)?.focus(); };

window.getBoundingClientRect = function (element) { return element?.getBoundingClientRect(); };

window.triggerFileDownload = function (fileName, url) {
    const a = document.createElement("a");
    a.href = url;
    a.download = fileName ?? "";
    document.body.appendChild(a);
    a.click();
    a.remove();
};

// Scrolls the post with elementId into view inside containerId after the given delay.
window.postNavigation = function (containerId, elementId, timeout) {
    setTimeout(() => {
        const container = document.getElementById(containerId);
        const element = document.getElementById(elementId);
        if (container && element) {
            container.scrollLeft = element.offsetLeft - (container.clientWidth - element.clientWidth) / 2;
        }
    }, parseInt(timeout) || 0);
};

// Horizontal scroll buttons of a ScrollbarContainer.
window.scrollBar = function (elementId, leftId, rightId) {
    const element = document.getElementById(elementId);
    const step = () => element.clientWidth * 0.8;
    document.getElementById(leftId)?.addEventListener("click", () => element.scrollBy({ left: -step(), behavior: "smooth" }));
    document.getElementById(rightId)?.addEventListener("click", () => element.scrollBy({ left: step(), behavior: "smooth" }));
};

// Image resizer: picks a file through the hidden input "file", shows it in "#resizer" scaled to
// the view box, and lets the user drag it and zoom it with the wheel. resizerResult renders the
// visible part at the target size and returns it as a PNG.
const resizerState = {};

window.resizer = function (viewport) {
    const input = document.getElementById("file");
    input.onchange = () => {
        const file = input.files[0];
        if (!file) return;
        const img = new Image();
        img.onload = () => {
            const host = document.getElementById("resizer");
            const canvas = document.createElement("canvas");
            canvas.width = viewport.viewWidth;
            canvas.height = viewport.viewHeight;
            if (viewport.type === "circle") canvas.style.borderRadius = "50%";
            host.replaceChildren(canvas);
            const s = resizerState;
            s.img = img;
            s.scale = Math.max(viewport.viewWidth / img.width, viewport.viewHeight / img.height);
            s.x = (viewport.viewWidth - img.width * s.scale) / 2;
            s.y = (viewport.viewHeight - img.height * s.scale) / 2;
            const draw = () => {
                const ctx = canvas.getContext("2d");
                ctx.clearRect(0, 0, canvas.width, canvas.height);
                ctx.drawImage(img, s.x, s.y, img.width * s.scale, img.height * s.scale);
            };
            let drag = null;
            canvas.onpointerdown = e => drag = { x: e.clientX - s.x, y: e.clientY - s.y };
            canvas.onpointermove = e => { if (drag) { s.x = e.clientX - drag.x; s.y = e.clientY - drag.y; draw(); } };
            canvas.onpointerup = () => drag = null;
            canvas.onwheel = e => { e.preventDefault(); s.scale *= e.deltaY < 0 ? 1.1 : 0.9; draw(); };
            draw();
        };
        img.src = URL.createObjectURL(file);
    };
    input.click();
};

window.resizerResult = async function (viewport) {
    const s = resizerState;
    const canvas = document.createElement("canvas");
    canvas.width = viewport.width;
    canvas.height = viewport.height;
    const k = viewport.width / viewport.viewWidth;
    canvas.getContext("2d").drawImage(s.img, s.x * k, s.y * k, s.img.width * s.scale * k, s.img.height * s.scale * k);
    const blob = await new Promise(resolve => canvas.toBlob(resolve, "image/png"));
    return new Uint8Array(await blob.arrayBuffer());
};
