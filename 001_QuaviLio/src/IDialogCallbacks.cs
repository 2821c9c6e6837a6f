/*
 * Dialog lifecycle hooks: on_parameters passes a DialogParamType-keyed dictionary, and besides
 * create, destroy, enable and disable, the hooks pair in-progress and finished forms of showing,
 * covering, uncovering and hiding.
 */
using System;
using System.Collections.Generic;

public interface IDialogCallbacks {
        void on_parameters(Dictionary<DialogParamType, System.Object> param_list);
        void on_create();
        void on_destroy();
        void on_enable();
        void on_disable();
        void on_showing();
        void on_shown();
        void on_covering();
        void on_covered();
        void on_uncovering();
        void on_uncovered();
        void on_hiding();
        void on_hidden();
    }
