// Menu/treeview.js: the tree views of the pages (the treeview tag's device element is the next issue's); the
// engine includes it in every page.
