// Stand-in for the maker's UI control library script: reports scroll-to-bottom and resize to RenrorixUiEvents.
window.renrorix = {
    events: null,
    init: function (events) {
        const first = window.renrorix.events === null;
        window.renrorix.events = events;
        if (!first) return;

        // Near the bottom (300px), at most every 200ms.
        let lastScroll = 0;
        window.addEventListener('scroll', function () {
            const el = document.scrollingElement || document.documentElement;
            const now = Date.now();
            if (el.scrollTop + window.innerHeight >= el.scrollHeight - 300 && now - lastScroll > 200) {
                lastScroll = now;
                window.renrorix.events.invokeMethodAsync('NotifyBottomScroll');
            }
        }, { passive: true });

        // Once the window stops changing size for 100ms.
        let resizeTimer;
        window.addEventListener('resize', function () {
            clearTimeout(resizeTimer);
            resizeTimer = setTimeout(function () {
                window.renrorix.events.invokeMethodAsync('NotifyResize', window.innerWidth, window.innerHeight);
            }, 100);
        });
    }
};
