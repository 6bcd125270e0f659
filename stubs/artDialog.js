// 替身（stand-in）：JS.alert 调用的浏览器对话框 artDialog(options, ok)。
// 交给 npm 包 art-dialog 6.0.5 的 dialog(options, ok)，它只在 show() 时显示，故在此立即 show()。
function artDialog(options, ok)
{
    return dialog(options, ok).show();
}
