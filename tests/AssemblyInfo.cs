// Mono's GDI+ is not safe when several test classes build forms at once: the test classes run one
// after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
