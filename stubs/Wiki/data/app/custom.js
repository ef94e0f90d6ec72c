// Stands in for the Calralia wiki's app script: reports tapped tables and anchor positions to the app (CustomWebChromeClient).
function scrollAnchor(anchor) {
    var element = document.getElementById(anchor);
    if (element) {
        console.log("scroll:" + Math.round(element.getBoundingClientRect().top + window.scrollY));
    }
}

document.addEventListener("click", function (event) {
    var table = event.target.closest("table");
    if (table) {
        console.log("table:" + table.outerHTML);
    }
});
