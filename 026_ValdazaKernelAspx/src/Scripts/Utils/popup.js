// Utils/popup.js: pages opened in a popup window.

function openPopup(url, name, options) {
    var popup = window.open(url, name, options);
    if (popup != null) popup.focus();
    return popup;
}

function closePopup() {
    window.close();
}

// Ends the popup with its result: the opener shows its page again, where popup.popupResult is the result.
function popupReturn(result) {
    var url = window.location.href.replace(/([?&])__valdaza_popup=1/, "$1__valdaza_popupResult=" + encodeURIComponent(result));
    if (window.opener != null) {
        window.opener.location = url;
        window.close();
    } else {
        window.location = url;
    }
}
