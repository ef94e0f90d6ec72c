// Stands in for the Calralia wiki's developer app script: custom.js's messages, and it outlines a table it reports.
function scrollAnchor(anchor) {
    var element = document.getElementById(anchor);
    if (element) {
        console.log("scroll:" + Math.round(element.getBoundingClientRect().top + window.scrollY));
    }
}

document.addEventListener("click", function (event) {
    var table = event.target.closest("table");
    if (table) {
        table.style.outline = "2px dashed red";
        console.log("table:" + table.outerHTML);
    }
});
