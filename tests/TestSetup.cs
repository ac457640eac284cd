using Xunit;

// Программа держит общее состояние в статических полях (MainForm.MForm, Threads.Device,
// Threads.intCOM_thread.Port): тесты идут по одному.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
