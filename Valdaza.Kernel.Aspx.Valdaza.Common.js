// Valdaza/Common.js: what every page of the html device calls; the page binds the browser_ functions to its
// _browser object.
var browserDetector = {
    isIE: navigator.userAgent.indexOf("MSIE ") >= 0 || navigator.userAgent.indexOf("Trident/") >= 0,
    isNavigator: navigator.userAgent.indexOf("Mozilla/4") == 0 && navigator.userAgent.indexOf("compatible") < 0,
    isMozilla: navigator.userAgent.indexOf("Gecko") >= 0 || navigator.userAgent.indexOf("AppleWebKit") >= 0
};

function addEvent(name, target, handler) {
    target.addEventListener(name, handler, false);
}

function browser_displayMessage(message) {
    alert(message);
}

// The texts of the page's language, as _browser._text holds them ("key" -> text).
function browser_preGetLanguageText() {
    if (_browser._text == null) _browser._text = {};
}

function browser_getLanguageText(key) {
    browser_preGetLanguageText();
    var text = _browser._text[key];
    return text == null ? key : text;
}
